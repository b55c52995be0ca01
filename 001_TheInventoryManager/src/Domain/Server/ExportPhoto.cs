/*
 * Wraps one photo for export together with its export log, the account and email address, the
 * photo's place in the run (CurrentPhoto of PhotoTotal) and a CompleteReport number.
 */
using TheInventoryManager.Domain.Local;

namespace TheInventoryManager.Domain.Server
{
    public class ExportPhoto
    {
        public InvPhoto InvPhoto { get; set; }
        public ExportLog ExportLog { get; set; }

        public int AccountNumber { get; set; }
        public string EmailAddress { get; set; }
        public int PhotoTotal { get; set; } 
        public int CurrentPhoto { get; set; }  

        public int CompleteReport { get; set; }

        /// <summary>
        /// Creates the photo and the log, so neither starts null.
        /// </summary>
        public ExportPhoto()
        {
            this.InvPhoto = new InvPhoto();
            this.ExportLog = new ExportLog();
        }

    }
}
