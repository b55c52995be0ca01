/*
 * Plain pair of an integer ID and a dictionary name, with no SQLite attributes.
 */
namespace TheInventoryManager.Domain.Local
{
 public class Dictionary
    {
        public int Id { get; set; }
        public string DictionaryName { get; set; }
    }
}
