/*
 * One condition entry, optionally tied to a dictionary by a nullable id.
 */
namespace TheInventoryManager.Domain.Server
{
    public class DictionaryCondition
    {
        public int Id { get; set; }
        public int? DictionaryId { get; set; }

        public string Condition { get; set; }
    }
}
