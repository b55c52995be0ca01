/*
 * One colour entry, optionally tied to a dictionary by a nullable id.
 */
namespace TheInventoryManager.Domain.Server
{
    public class DictionaryColour
    {
        public int Id { get; set; }
        public int? DictionaryId { get; set; }

        public string Colour { get; set; }
    }
}
