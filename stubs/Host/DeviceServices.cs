// This machine's implementations of the app's DependencyService interfaces. ISQLite opens real
// SQLite files in the data folder; the device-only ones (camera, speech, keyboard, toast,
// orientation) do the plain, visible part: they record what the phone would show or do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SQLite;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.SQLiteConnectivity;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.Host
{
    static class DeviceServices
    {
        public static void Register()
        {
            DependencyService.Register<ISQLite, SQLiteService>();
            DependencyService.Register<IOrientationService, PhoneDevice>();
            DependencyService.Register<ISleepOnOff, PhoneDevice>();
            DependencyService.Register<IToastMessage, PhoneDevice>();
            DependencyService.Register<IDeviceInfo, PhoneDevice>();
            DependencyService.Register<ICloseAppOnBackButton, PhoneDevice>();
            DependencyService.Register<IKeyboardHelper, PhoneDevice>();
            DependencyService.Register<IRotedImage, PhoneDevice>();
            DependencyService.Register<IEmailSend, PhoneDevice>();
            DependencyService.Register<ISpeechRecognition, PhoneDevice>();
            DependencyService.Register<IMediaService, PhoneDevice>();
        }
    }

    /// <summary>The databases live in DataDir/databases, as on Android (files/../databases).</summary>
    public class SQLiteService : ISQLite
    {
        public string GetDatabasePath(string dbName) => Path.Combine(HostApp.DataDir, "databases", dbName);

        public SQLiteConnection GetConnection(string dbName)
        {
            var connection = new SQLiteConnection(GetDatabasePath(dbName));
            if (dbName == "TIMDATA.db") App.DataBasePath = connection.DatabasePath;
            return connection;
        }

        public SQLiteConnection GetConnections(string dbName) => GetConnection(dbName);
        public SQLiteConnection GetConnectionFromFile(string dbName) => new SQLiteConnection(Path.Combine(HostApp.DataDir, "files", dbName));

        public void RestoreConnection(string dbName, byte[] bytes) => File.WriteAllBytes(GetDatabasePath(dbName), bytes);

        /// <summary>Writes one chunk of a database that arrives in pieces at its place in the file.</summary>
        public async Task<string> RestoreConnection(string dbName, byte[] buffer, int dataStartPosition, int totalDatabaseSize, int bufferSize)
        {
            var path = GetDatabasePath(dbName);
            using (var file = new FileStream(path, dataStartPosition == 0 ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.Write))
            {
                file.Seek(dataStartPosition, SeekOrigin.Begin);
                await file.WriteAsync(buffer, 0, Math.Min(bufferSize, buffer.Length));
            }
            return dataStartPosition + bufferSize < totalDatabaseSize ? "ChunkSaved" : "FileSaved";
        }

        public Task<bool> InsertTimDB(SQLiteConnection sQLiteConnection) => Task.FromResult(false);
        public Task<bool> InserTemplateDb(SQLiteConnection sQLiteConnection) => Task.FromResult(false);
        public void EmptyDbFile(string dbName) => File.WriteAllBytes(GetDatabasePath(dbName), new byte[0]);
    }

    /// <summary>The phone itself: what it shows is recorded in HostApp.Messages; its camera and gallery hand over HostApp.Photos.</summary>
    public class PhoneDevice : IOrientationService, ISleepOnOff, IToastMessage, IDeviceInfo, ICloseAppOnBackButton, IKeyboardHelper,
        IRotedImage, IEmailSend, ISpeechRecognition, IMediaService
    {
        public static string Orientation { get; private set; } = "Unspecified";
        public static Queue<string> Speech { get; } = new Queue<string>();

        public void Landscape() => Orientation = "Landscape";
        public void Portrait() => Orientation = "Portrait";
        public void Unspecified() => Orientation = "Unspecified";
        public void SensorOriented() => Orientation = "SensorOriented";
        public void Enable() { }
        public void Disable() { }
        public void LongAlert(string message) => HostApp.Record(message);
        public void ShortAlert(string message) => HostApp.Record(message);
        public string GetIdentifier() => Environment.MachineName;
        public void CloseApp() => HostApp.Quit = true;
        public void ShowKeyboard() { }
        public void HideKeyboard() { }
        public byte[] RotedImage(byte[] image) => image;
        public void SendMail(byte[] image) => File.WriteAllBytes(Path.Combine(HostApp.DataDir, "files", "mail.jpg"), image);

        public Task<string> VoiceRecognize() => Task.FromResult(Speech.Count > 0 ? Speech.Dequeue() : string.Empty);
        public void StartSpeechToText() { }
        public void StopSpeechToText() { }

        /// <summary>As MainActivity does on the gallery's result: the picked photos go out in the "Photos" message.</summary>
        public Task OpenGallery(int? inspItemId = null, int? inventoryId = null) => Send(true);

        public Task OpenCamera() => Send(false);

        static Task Send(bool fromGallery)
        {
            var photos = Picked();
            // The result comes back after the call has returned, as the activity's result does on the phone.
            if (photos.Count > 0)
                Task.Delay(50).ContinueWith(_ =>
                {
                    App.isGallaryPhoto = fromGallery;
                    MessagingCenter.Send(HostApp.App, "Photos", photos);
                });
            return Task.CompletedTask;
        }
        public Task<List<ImageDetails>> OpenGalleryWindow() => Task.FromResult(Picked());

        static List<ImageDetails> Picked()
        {
            var photos = new List<ImageDetails>();
            while (HostApp.Photos.TryDequeue(out var path))
                photos.Add(new ImageDetails { image = File.ReadAllBytes(path), imgPath = path, takenDate = File.GetLastWriteTime(path) });
            return photos;
        }

        public async Task SaveImageFile(string filename, string location, byte[] imgByte) => await StoreImageFile(filename, location, imgByte);

        /// <summary>Stores the photo as a JPEG in the named folder of the phone's pictures (DataDir/files/Pictures).</summary>
        public async Task<bool> StoreImageFile(string filename, string location, byte[] imgByte)
        {
            var folder = Path.Combine(HostApp.DataDir, "files", "Pictures", location);
            Directory.CreateDirectory(folder);
            await File.WriteAllBytesAsync(Path.Combine(folder, filename + ".jpg"), imgByte);
            return true;
        }
    }
}
