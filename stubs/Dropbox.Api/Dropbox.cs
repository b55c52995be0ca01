// Stand-in for the Dropbox.Api package: the Dropbox account is a local folder (DropboxClient.Root); uploads are written there, listings and downloads read it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dropbox.Api.FileProperties;
using Dropbox.Api.Files;
using Dropbox.Api.Files.Routes;

namespace Dropbox.Api
{
    public sealed class DropboxClient : IDisposable
    {
        // The folder that stands for the Dropbox account.
        public static string Root { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Dropbox");

        /// <summary>
        /// The access token is ignored and nothing goes over the network, unlike Dropbox.Api, where
        /// every route call sends the token to the Dropbox service.
        /// </summary>
        public DropboxClient(string oauth2AccessToken)
        {
            Directory.CreateDirectory(Root);
            Files = new FilesUserRoutes();
        }

        public FilesUserRoutes Files { get; }
        public void Dispose() { }
    }
}

namespace Dropbox.Api.FileProperties
{
    public class PropertyGroup { }
}

namespace Dropbox.Api.Files
{
    public class WriteMode
    {
        public sealed class Overwrite : WriteMode { public static readonly Overwrite Instance = new Overwrite(); }
    }

    public class Metadata
    {
        public string Name { get; internal set; }
        public string PathDisplay { get; internal set; }
        public string PathLower => PathDisplay?.ToLowerInvariant();
        public bool IsFile => this is FileMetadata;
        public bool IsFolder => this is FolderMetadata;
        public FileMetadata AsFile => this as FileMetadata;
        public FolderMetadata AsFolder => this as FolderMetadata;
    }

    public class FileMetadata : Metadata
    {
        public ulong Size { get; internal set; }
        public DateTime ClientModified { get; internal set; }
        public DateTime ServerModified { get; internal set; }
    }

    public class FolderMetadata : Metadata { }

    public class ListFolderResult
    {
        public IList<Metadata> Entries { get; internal set; }
        public string Cursor { get; internal set; } = "";
        /// <summary>
        /// HasMore is always false and Cursor empty here, so a listing always comes in one piece;
        /// Dropbox.Api can split it and needs ListFolderContinueAsync for the rest.
        /// </summary>
        public bool HasMore => false;
    }

    public interface IDownloadResponse<out TResponse> : IDisposable
    {
        TResponse Response { get; }
        Task<byte[]> GetContentAsByteArrayAsync();
        Task<Stream> GetContentAsStreamAsync();
    }
}

namespace Dropbox.Api.Files.Routes
{
    public class FilesUserRoutes
    {
        static string Local(string path) => Path.Combine(DropboxClient.Root, (path ?? "").TrimStart('/'));

        static Metadata Describe(string local)
        {
            var display = "/" + local.Substring(DropboxClient.Root.Length).Replace('\\', '/').TrimStart('/');
            if (Directory.Exists(local))
                return new FolderMetadata { Name = Path.GetFileName(local), PathDisplay = display };
            var info = new FileInfo(local);
            return new FileMetadata { Name = info.Name, PathDisplay = display, Size = (ulong)info.Length, ClientModified = info.LastWriteTimeUtc, ServerModified = info.LastWriteTimeUtc };
        }

        // Always overwrites: WriteMode.Overwrite is the only mode the app uses.
        public async Task<FileMetadata> UploadAsync(string path, WriteMode mode = null, bool autorename = false, DateTime? clientModified = null, bool mute = false, IEnumerable<PropertyGroup> propertyGroups = null, bool strictConflict = false, string contentHash = null, Stream body = null)
        {
            var local = Local(path);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            using (var file = File.Create(local))
                await body.CopyToAsync(file);
            if (clientModified.HasValue)
                File.SetLastWriteTimeUtc(local, clientModified.Value);
            return (FileMetadata)Describe(local);
        }

        public Task<ListFolderResult> ListFolderAsync(string path, bool recursive = false)
        {
            // A missing folder throws DirectoryNotFoundException here, where Dropbox.Api throws an
            // ApiException.
            var entries = Directory.EnumerateFileSystemEntries(Local(path), "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            return Task.FromResult(new ListFolderResult { Entries = entries.Select(Describe).ToList() });
        }

        public Task<IDownloadResponse<FileMetadata>> DownloadAsync(string path, string rev = null)
        {
            // rev is ignored and the current file is read, whereas Dropbox.Api downloads the given
            // revision.
            var local = Local(path);
            return Task.FromResult<IDownloadResponse<FileMetadata>>(new Download((FileMetadata)Describe(local), File.ReadAllBytes(local)));
        }

        sealed class Download : IDownloadResponse<FileMetadata>
        {
            readonly byte[] content;
            public Download(FileMetadata response, byte[] content) { Response = response; this.content = content; }
            public FileMetadata Response { get; }
            public Task<byte[]> GetContentAsByteArrayAsync() => Task.FromResult(content);
            public Task<Stream> GetContentAsStreamAsync() => Task.FromResult<Stream>(new MemoryStream(content));
            public void Dispose() { }
        }
    }
}
