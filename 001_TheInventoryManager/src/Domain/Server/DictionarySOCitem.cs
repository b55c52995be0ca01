/*
 * One SOC item text entry with an optional SOCtype number and dictionary id.
 */
namespace TheInventoryManager.Domain.Server
{
    public class DictionarySOCitem
    {
        public int Id { get; set; }
        public int? DictionaryId { get; set; }
        public int? SOCtype { get; set; }
        public string SOCitem { get; set; }
    }
}
