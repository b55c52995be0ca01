/*
 * SQLite lookup row of SOC item text and a free-text SOCtype, under an auto-incremented key.
 */
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class socitems
    {
      [PrimaryKey, NotNull,AutoIncrement]
       public int SOCitemID { get; set; }

        [MaxLength(200)]
        public string SOCitem { get; set; }
        public string SOCtype { get; set; }

    }

}
