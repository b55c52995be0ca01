// Stand-in for the Xam.Plugin.Media package: the "camera" and "gallery" hand over image files that the host queues in CrossMedia.Captures.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
        // Files the device stand-in hands over, one per capture or pick, in order; null (or none queued) = the user cancelled.
        public static ConcurrentQueue<string> Captures { get; } = new ConcurrentQueue<string>();
        // Where captured files are saved (the phone's pictures folder).
        public static string Folder { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Pictures");
        public static bool CameraAvailable { get; set; } = true;
    }

    class MediaImplementation : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);
        public bool IsCameraAvailable => CrossMedia.CameraAvailable;
        public bool IsTakePhotoSupported => CrossMedia.CameraAvailable;
        public bool IsTakeVideoSupported => CrossMedia.CameraAvailable;
        /// <summary>
        /// The queued file is copied as it is: PhotoSize, CompressionQuality, MaxWidthHeight,
        /// SaveToAlbum and DefaultCamera are ignored, while the package resizes and compresses
        /// photos and can save them to the album.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Capture(options.Directory, options.Name);
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Capture(null, null);
        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options) => Capture(options.Directory, options.Name);

        static Task<MediaFile> Capture(string directory, string name)
        {
            if (!CrossMedia.Captures.TryDequeue(out var source) || source == null)
                return Task.FromResult<MediaFile>(null);
            var folder = Path.Combine(CrossMedia.Folder, directory ?? "");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name ?? DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + Path.GetExtension(source));
            File.Copy(source, path, true);
            // The stream for external storage reads the same unrotated file, and AlbumPath is
            // always null here.
            return Task.FromResult(new MediaFile(path, () => File.OpenRead(path), () => File.OpenRead(path), null, Path.GetFileName(source)));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsTakeVideoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);
    }

    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }
    public enum CameraDevice { Rear, Front }
    public enum VideoQuality { Low, Medium, High }

    public class StoreMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }
        public bool SaveToAlbum { get; set; }
        public bool SaveMetaData { get; set; } = true;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
        public int? MaxWidthHeight { get; set; }
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
        public TimeSpan DesiredLength { get; set; } = TimeSpan.FromMinutes(10);
        public VideoQuality Quality { get; set; } = VideoQuality.High;
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
    }

    public sealed class MediaFile : IDisposable
    {
        Func<Stream> streamGetter, streamGetterForExternalStorage;
        bool isDisposed;

        public MediaFile(string path, Func<Stream> streamGetter, Func<Stream> streamGetterForExternalStorage = null, string albumPath = null, string originalFilename = null)
        {
            Path = path;
            AlbumPath = albumPath;
            OriginalFilename = originalFilename;
            this.streamGetter = streamGetter;
            this.streamGetterForExternalStorage = streamGetterForExternalStorage;
        }

        public string Path { get; }
        public string AlbumPath { get; }
        public string OriginalFilename { get; }

        public Stream GetStream()
        {
            if (isDisposed) throw new ObjectDisposedException(null);
            return streamGetter();
        }

        public Stream GetStreamWithImageRotatedForExternalStorage()
        {
            if (isDisposed) throw new ObjectDisposedException(null);
            return streamGetterForExternalStorage();
        }

        public void Dispose()
        {
            isDisposed = true;
            streamGetter = streamGetterForExternalStorage = null;
        }
    }
}
