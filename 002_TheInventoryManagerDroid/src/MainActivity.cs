using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Speech;
using TheInventoryManager.Droid.Dependencies;
using TheInventoryManager.Droid.Helper;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.Droid
{
    /// <summary>
    /// Started by SplashActivity: hosts Xamarin.Forms and the shared App, and hands the results of
    /// the gallery/camera (101) and speech (10) requests back to the shared code.
    /// </summary>
    [Activity(Label = "TIM", Icon = "@mipmap/icon", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Plugin.Permissions, Plugin.Media and CameraViewRander read the current activity from here.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);

            // The shared pages size their views in Forms units, so the screen is given in dp.
            App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
            App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
            App.AppVersionName = PackageManager.GetPackageInfo(PackageName, 0).VersionName;

            LoadApplication(new App());
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            try
            {
                // 101: MediaService's gallery (one or many images) or camera (thumbnail in "data").
                if (requestCode == 101 && resultCode == Result.Ok && data != null)
                {
                    var photos = new List<ImageDetails>();
                    if (data.ClipData != null)
                    {
                        for (int i = 0; i < data.ClipData.ItemCount; i++)
                            photos.Add(ReadImage(data.ClipData.GetItemAt(i).Uri));
                    }
                    else if (data.Data != null)
                    {
                        photos.Add(ReadImage(data.Data));
                    }
                    else if (data.Extras?.Get("data") is Bitmap bitmap)
                    {
                        photos.Add(new ImageDetails { image = bitmap.ToBytes(), takenDate = DateTime.Now });
                    }
                    App.isGallaryPhoto = data.ClipData != null || data.Data != null;
                    MessagingCenter.Send((App)Xamarin.Forms.Application.Current, "Photos", photos);
                }
                // SpeechRecognitionService waits on autoEvent; a cancel leaves SpeechText empty.
                else if (requestCode == SpeechRecognitionService.VOICE)
                {
                    if (resultCode == Result.Ok)
                        SpeechRecognitionService.SpeechText = data?.GetStringArrayListExtra(RecognizerIntent.ExtraResults)?.FirstOrDefault() ?? "";
                    SpeechRecognitionService.autoEvent.Set();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        /// <summary>
        /// Copies a picked image into the cache, so the shared code gets its bytes and a file path
        /// from which it reads the date the photo was taken.
        /// </summary>
        ImageDetails ReadImage(Android.Net.Uri uri)
        {
            var path = System.IO.Path.Combine(CacheDir.AbsolutePath, Guid.NewGuid() + ".jpg");
            using (var input = ContentResolver.OpenInputStream(uri))
            using (var output = System.IO.File.Create(path))
            {
                input.CopyTo(output);
            }
            return new ImageDetails { image = System.IO.File.ReadAllBytes(path), imgPath = path };
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
