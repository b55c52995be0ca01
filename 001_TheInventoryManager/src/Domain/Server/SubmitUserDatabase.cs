/*
 * Carries part or all of a user's database as bytes or Base64 text, with its start position,
 * buffer size and total size.
 */
namespace TheInventoryManager.Domain.Server
{
    public class SubmitUserDatabase
    {
        public string UserName { get; set; }
        public int DataStartPosition { get; set; }
        public int BufferSize { get; set; }
        public int TotalDatabaseSize { get; set; }
        public byte[] DataBase { get; set; }
        public string Base64String { get; set; }

    }
}
