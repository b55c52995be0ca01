/*
 * One note text entry, optionally tied to a dictionary by a nullable id.
 */
namespace TheInventoryManager.Domain.Server
{
    public class DictionaryNote
    {
        public int Id { get; set; }
        public int? DictionaryId { get; set; }

        public string NoteText { get; set; }
    }
}
