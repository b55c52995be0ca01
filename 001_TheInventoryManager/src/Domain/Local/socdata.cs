/*
 * SQLite row holding one SOC item and comment for an inventory, placed by an optional position.
 */
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class socdata
    {
        [PrimaryKey, NotNull,AutoIncrement]
       public int SOCid { get; set; }
        public int InventoryID { get; set; }
      public  int? ItemPosition { get; set; }
        [MaxLength(200)]
        public string SOCitem { get; set; }
        [MaxLength(200)]
        public string SOCcomment { get; set; }
        public string DisplaySocComment
        {
            get
            {
                // A null or empty comment displays as "None", and the stored SOCcomment is left
                // unchanged.
                if (string.IsNullOrEmpty(SOCcomment))
                    return "None";
                else
                    return SOCcomment;
            }
        }
    }

}
