/*
 * Carries part or all of a video for one inventory and account as bytes or Base64 text, with its
 * file extension and path, start position, buffer size and total size.
 */
namespace TheInventoryManager.Domain.Server
{
    public class UploadVideo
    {
        public int InventoryId { get; set; }
        public int AccountNumber { get; set; }
        public byte[] VideoBytes { get; set; }
        public string FileExtension { get; set; }
        public int TotalDatabaseSize { get;  set; }
        public string FilePath { get;  set; }
        public int DataStartPosition { get;  set; }

        public string Base64String { get; set; }
        public int BufferSize { get; set; }
    }
}
