/*
 * SQLite row for a saved issue draft on an inventory item, holding titles, fault notes and a photo
 * count under an auto-incremented key.
 */
using SQLite;
namespace TheInventoryManager.Domain.Local
{
    public class IssueDraft
    {
      [PrimaryKey,NotNull,AutoIncrement]
      public  int Id { get; set; }
      public  int InventoryId { get; set; }
      public  string Title { get; set; }
        public string IssueTitle { get; set; }
        public string FaultNotes { get; set; }
        public  int ItemId { get; set; }
        public  int totalPhotos { get; set; }
    }
}
