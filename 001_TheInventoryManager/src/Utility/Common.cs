using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Media.Abstractions;
using SkiaSharp;
using TheInventoryManager.API;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Resource;
using Xamarin.Forms;

namespace TheInventoryManager.Utility
{
    /// <summary>
    /// The session of the signed-in user, the shared API clients and the small helpers that every
    /// page uses to show messages and handle photos.
    /// </summary>
    public static partial class Common
    {
        public static MasterDetailPage MasterPage { get; set; }
        public static string UserName { get; set; }
        public static string Password { get; set; }
        public static string Token { get; set; }
        public static int AccountNumber { get; set; }
        public static string FullName { get; set; }
        public static string EmailAddress { get; set; }
        public static int UserId { get; set; }
        public static string AppName { get; set; } = "The Inventory Manager";
        public static bool isCurrentCameraPage { get; set; }
        public static bool IsDevicehasCameraHardware => Plugin.Media.CrossMedia.Current.IsCameraAvailable;
        public static string DeviceId => DependencyService.Get<IDeviceInfo>()?.GetIdentifier() ?? string.Empty;

        public static string sectionName { get; set; }
        public static string typeName { get; set; }
        public static string tempItemId { get; set; }
        public static string backPage { get; set; }
        public static List<string> qty = new List<string> { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };

        public static UserAPI userAPI = new UserAPI();
        public static ReportAPI reportAPI = new ReportAPI();
        public static AddressAPI addressAPI = new AddressAPI();
        public static SupportAPI supportAPI = new SupportAPI();
        public static ExportAPI exportAPI = new ExportAPI();
        public static SearchAPI searchAPI = new SearchAPI();

        /// <summary>Photo size setting (CompressPhotos); Image_Quality is the longer side of a resized photo in pixels.</summary>
        public static ImageQuality ImageQuality { get; set; } = ImageQuality.Normal;
        public static int Image_Quality => ImageQuality == ImageQuality.Low ? 640 : ImageQuality == ImageQuality.High ? 1600 : 1024;

        public static Task DisplayErrorMessage(string msg) => Show("Error", msg);
        public static Task DisplayInfoMessage(string msg) => Show("Info", msg);
        public static Task DisplayInfoTopMessage(string msg) => Show("Info", msg);
        public static Task DisplayTopErrorMessage(string msg) => Show("Error", msg);
        public static void DisplaySuccessMessage(string msg, int duration = 2) => Toast(msg);
        public static void DisplaySuccessTopMessage(string msg) => Toast(msg);

        static void Toast(string msg)
        {
            var toast = DependencyService.Get<IToastMessage>();
            if (toast != null) toast.ShortAlert(msg);
            else _ = Show("Success", msg);
        }

        /// <summary>Shows the message over the current page; before the main page exists, over a page of its own.</summary>
        static Task Show(string title, string msg)
        {
            Page page = Application.Current?.MainPage ?? new ContentPage();
            return Device.InvokeOnMainThreadAsync(() => page.DisplayAlert(title, msg, "OK"));
        }

        /// <summary>True when the device is online; else tells the user and returns false.</summary>
        public static bool isInternetConnected(Page page)
        {
            if (CrossConnectivity.Current.IsConnected) return true;
            _ = page.DisplayAlert("Info", ResourceMessage.checkIntenet, "OK");
            return false;
        }

        public static void Orientation(Orientation orientation)
        {
            var service = DependencyService.Get<IOrientationService>();
            if (service == null) return;
            if (orientation == Utility.Orientation.Landscape) service.Landscape();
            else if (orientation == Utility.Orientation.Portrait) service.Portrait();
            else service.Unspecified();
        }

        /// <summary>Deletes the temporary files (camera captures) older than ten minutes.</summary>
        public static void ClearAppCaches()
        {
            try
            {
                foreach (var file in Directory.GetFiles(Path.GetTempPath(), "*.jpg"))
                    if (File.GetLastWriteTime(file) < DateTime.Now.AddMinutes(-10)) File.Delete(file);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        public static byte[] MediaFileToByte(MediaFile file)
        {
            using (var stream = file.GetStream())
                return StreamToImage(stream);
        }

        public static byte[] StreamToImage(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public static void ByteToImage(byte[] bytes, Image target)
        {
            if (bytes != null && bytes.Length > 0)
                target.Source = ImageSource.FromStream(() => new MemoryStream(bytes));
        }

        public static string ByteArrayToBase64String(byte[] bytes) => bytes == null ? null : Convert.ToBase64String(bytes);

        /// <summary>Scales the photo so that its longer side is at most Image_Quality and encodes it as JPEG.</summary>
        public static byte[] CompressImage(byte[] imageBytes)
        {
            using (var bitmap = SKBitmap.Decode(imageBytes))
            {
                if (bitmap == null) return imageBytes;
                float scale = Math.Min(1f, (float)Image_Quality / Math.Max(bitmap.Width, bitmap.Height));
                var info = new SKImageInfo(Math.Max(1, (int)(bitmap.Width * scale)), Math.Max(1, (int)(bitmap.Height * scale)));
                using (var resized = scale < 1f ? bitmap.Resize(info, SKFilterQuality.Medium) : bitmap.Copy())
                using (var image = SKImage.FromBitmap(resized))
                    return image.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray();
            }
        }

        /// <summary>The time the photo was taken: its file's last write time, or null without a readable file.</summary>
        public static DateTime? GetTakenDateFromImage(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            return File.GetLastWriteTime(path);
        }

        /// <summary>Numbers the photos 1..n in list order; indexNo is a screen-only number (the photo popup opens at indexNo - 1).</summary>
        public static void UpdateInvPhotoIndexNo(List<Domain.Local.invphoto> photos)
        {
            int i = 1;
            foreach (var photo in photos)
                photo.indexNo = i++;
        }

        public static T JsonDeserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
