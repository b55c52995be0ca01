/*
 * Wraps the Dropbox API for a single access token read from a settings row. Each method opens its
 * own DropboxClient, makes one request and disposes the client, so no connection outlives a call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dropbox.Api;
using Dropbox.Api.Files;

namespace TheInventoryManager.Views.Popup.DropBox
{
    /// <summary>
    /// Lists and reads the files of the Dropbox account whose token is in the "DropboxToken" setting.
    /// </summary>
    public class DropBoxService
    {
        private readonly string token;

        public DropBoxService(Domain.Local.settings dropBoxSettings)
        {
            token = dropBoxSettings.sValue;
        }

        public async Task<List<Metadata>> ListFiles()
        {
            using (var dbx = new DropboxClient(token))
            {
                // An empty path means the account root, and true asks for a recursive listing, so
                // files and folders from every subfolder are included.
                var list = await dbx.Files.ListFolderAsync(string.Empty, true);
                return list.Entries.ToList();
            }
        }

        public async Task<byte[]> ReadFile(string path)
        {
            using (var dbx = new DropboxClient(token))
            using (var response = await dbx.Files.DownloadAsync(path))
            {
                return await response.GetContentAsByteArrayAsync();
            }
        }
    }
}
