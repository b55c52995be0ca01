/*
 * Records one support log file: its numeric id, optional account, platform, version, system type,
 * file name and creation time.
 */
using System;

namespace TheInventoryManager.Domain.Server
{
    public class UserSupportLog
    {
        public int Id { get; set; }
        public int? AccountNumber { get; set;}
        public string Platform { get; set; }
        public string Version { get; set; }
        public string FileName { get; set; }
        public string SystemType { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
