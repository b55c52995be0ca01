// Stand-in for the PCLStorage package: LocalStorage is a real folder (FileSystem.LocalStoragePath, set by the host) with real files and folders.
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Only two of the package's four collision options exist here; GenerateUniqueName and
    /// FailIfExists are absent.
    /// </summary>
    public enum CreationCollisionOption { ReplaceExisting, OpenIfExists }
    public enum FileAccess { Read, ReadAndWrite }

    public interface IFileSystem { IFolder LocalStorage { get; } }

    public interface IFolder
    {
        string Name { get; }
        string Path { get; }
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);
    }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default);
    }

    public class FileSystem : IFileSystem
    {
        public static IFileSystem Current { get; } = new FileSystem();
        // The app's local data folder.
        public static string LocalStoragePath { get; set; } = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "LocalStorage");
        public IFolder LocalStorage
        {
            get
            {
                Directory.CreateDirectory(LocalStoragePath);
                return new FileSystemFolder(LocalStoragePath);
            }
        }
    }

    public class FileSystemFolder : IFolder
    {
        public FileSystemFolder(string path) { Path = path; }
        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new FileSystemFolder(path));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            using (new FileStream(path, option == CreationCollisionOption.ReplaceExisting ? FileMode.Create : FileMode.OpenOrCreate)) { }
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }
    }

    public class FileSystemFile : IFile
    {
        public FileSystemFile(string path) { Path = path; }
        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        public Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default)
            => Task.FromResult<Stream>(fileAccess == FileAccess.Read ? File.OpenRead(Path) : new FileStream(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite));
    }
}
