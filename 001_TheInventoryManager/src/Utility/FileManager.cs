using System;
using System.IO;
using TheInventoryManager.Resource;

namespace TheInventoryManager.Utility
{
    /// <summary>The app's log file (TimLog/TimReportLog.txt) and its document folder, in the app's data folder.</summary>
    public static class FileManager
    {
        static string LogPath => Path.Combine(CreateDocumentFolder(), ResourceMessage.strLogDirectoryName, ResourceMessage.strLogFileName);

        public static string CreateDocumentFolder()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void CreateLogFile()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LogPath));
            if (!File.Exists(LogPath)) File.WriteAllText(LogPath, string.Empty);
        }

        /// <summary>Appends the text to the log; creates the log first when it isn't there yet.</summary>
        public static void SaveLog(string text)
        {
            try
            {
                CreateLogFile();
                File.AppendAllText(LogPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + text);
            }
            catch (Exception)
            {
            }
        }
    }
}
