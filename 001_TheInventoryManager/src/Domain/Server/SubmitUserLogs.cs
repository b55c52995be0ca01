/*
 * Carries part or all of a user's log file as bytes or Base64 text, with its start position,
 * buffer size and total size. It also holds the account, user id, file path and name, and a
 * message.
 */
namespace TheInventoryManager.Domain.Server
{
    public class SubmitUserLogs
    {
        public string UserName { get; set; }
        public int DataStartPosition { get; set; }
        public int BufferSize { get; set; }
        public int TotalDatabaseSize { get; set; }
        public byte[] DataBase { get; set; }
        public string Base64String { get; set; }
        public int AccountNumber { get; set; }
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public int UserId { get; set; }
        public string Message { get; set; }

    }
}
