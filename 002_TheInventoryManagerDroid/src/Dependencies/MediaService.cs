/*
 * Android side of the app's media service, resolved through Xamarin.Forms' DependencyService.
 * OpenGallery first runs CheckPermision on the main thread, then launches a multi-select image
 * chooser. OpenCamera launches the capture activity directly. Both use request code 101, so their
 * results arrive through the current activity's OnActivityResult. SaveImage writes bytes as a JPEG
 * under the public Pictures folder, and StoreImageFile reuses it. Every call casts Forms.Context
 * to an Activity, so the service must be used while an activity is that context.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.OS;
using Java.IO;
using Plugin.Permissions;
using TheInventoryManager.Droid.Dependencies;
using TheInventoryManager.DependencyServices;
using AndroidX.Core.App;
using Android.Widget;
using Android.Provider;
using Java.Net;
using System.Collections.Generic;
using TheInventoryManager.Utility;
using TheInventoryManager.Resource;
using TheInventoryManager.Droid.Helper;
using Xamarin.Forms;
using Plugin.Permissions.Abstractions;

[assembly: Dependency(typeof(MediaService))]
namespace TheInventoryManager.Droid.Dependencies
{
    /// <summary>
    /// Media Service
    /// </summary>
    public class MediaService : Java.Lang.Object, IMediaService
    {
        /// <summary>
        /// The 2 identifier
        /// </summary>
        public string CHANNEL_2_ID = "channel2";
        /// <summary>
        /// The notification manager
        /// </summary>
        private NotificationManagerCompat notificationManager;

        /// <summary>
        /// Needs Forms.Context to be an Activity when the service is created; the notification
        /// manager is bound to that activity.
        /// </summary>
        public MediaService()
        {
            notificationManager = NotificationManagerCompat.From((Android.App.Activity)Forms.Context);
        }
        /// <summary>
        /// Opens the gallery.
        /// </summary>
        /// <returns></returns>
        public async Task OpenGallery(int? inspItemId, int? inventoryId)
        {
            // Runs on the UI thread because permission prompts, toasts and starting an activity
            // all touch the UI.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    var status = await CheckPermision();

                    if (status == PermissionStatus.Granted)
                    {

                        var intent = new Intent(Intent.ActionPick);
                        intent.SetType("image/*");
                        intent.PutExtra(Intent.ExtraAllowMultiple, true);
                        intent.SetAction(Intent.ActionGetContent);
                        ((Android.App.Activity)Forms.Context).StartActivityForResult(Intent.CreateChooser(intent, "Select photo"), 101);
                    }
                    else
                    {
                        // When permission is denied or not yet granted, nothing is launched and
                        // the user only sees a toast.
                        Toast.MakeText(Forms.Context, ResourceMessage.strNoGallaryPermission, ToastLength.Long).Show();
                    }
                }
                catch (Exception ex)
                {
                    FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                    Toast.MakeText(Forms.Context, "Can not continue, try again.", ToastLength.Long).Show();
                }
            });
        }

        /// <summary>
        /// Checks the permision.
        /// </summary>
        /// <returns></returns>
        public async Task<PermissionStatus> CheckPermision()
        {
            try
            {
                Permission CheckPermission;
                // An SdkInt above 32 means Android 13 or newer, where photo access is a media
                // permission rather than general storage; older versions ask for Storage.
                if ((int)Build.VERSION.SdkInt > 32)
                {
                    CheckPermission = Permission.MediaLibrary;
                }

                else
                {
                    CheckPermission = Permission.Storage;
                }

                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(CheckPermission);
                if (status != PermissionStatus.Granted)
                {

                    // The rationale toast shows only when Android reports that the user declined
                    // before; the request is made either way.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(CheckPermission))
                    {
                        Toast.MakeText(Forms.Context, "Need " + CheckPermission.ToString() + " permission to access to your photos.", ToastLength.Long).Show();
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(CheckPermission);
                    // The request result replaces the checked status, so the caller sees the
                    // user's answer.
                    status = results[CheckPermission];
                }

                return status;
            }
            catch (Exception ex)
            {
                // Failures are passed to the caller; OpenGallery catches them and shows a toast.
                throw ex;
            }
        }

        /// <summary>
        /// Opens the gallery window.
        /// </summary>
        /// <returns></returns>
        public Task<List<byte[]>> OpenGalleryWindow()
        {
            return null;
        }

        /// <summary>
        /// Opens the camera.
        /// </summary>
        /// <returns></returns>
        async Task IMediaService.OpenCamera()
        {

            // Has no await, so it finishes synchronously once the intent is started. It uses the
            // same request code 101 as the gallery chooser, so one result handler receives both.
            try
            {
                Intent intent = new Intent(MediaStore.ActionImageCapture);
                intent.PutExtra("android.intent.extra.quickCapture", true);
                ((Android.App.Activity)Forms.Context).StartActivityForResult(intent, 101);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Saves the image.
        /// </summary>
        /// <param name="collectionName">Name of the collection.</param>
        /// <param name="imageByte">The image byte.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public bool SaveImage(string collectionName, byte[] imageByte, string fileName)
        {

            try
            {
                // The target folder is the public Pictures folder plus collectionName; Mkdirs also
                // creates any missing parent folders.
                var storagePath = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), collectionName);

                if (!storagePath.Exists())
                {
                    storagePath.Mkdirs();
                }

                // Example: collectionName "Stock" and fileName "item7" give
                // Pictures/Stock/item7.jpeg; an existing file of that name is overwritten.
                var imageFile = new Java.IO.File(storagePath, fileName + ".jpeg");
                System.IO.File.WriteAllBytes(imageFile.Path, imageByte);
                return true;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

            // Reached only after a failure, which has already been logged and shown.
            return false;
        }


        /// <summary>
        /// Opens the gallery window.
        /// </summary>
        /// <returns></returns>
        Task<List<ImageDetails>> IMediaService.OpenGalleryWindow()
        {
            return null;
        }

        /// <summary>
        /// Saves the image file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="imgByte">The image byte.</param>
        /// <returns></returns>
        async Task IMediaService.SaveImageFile(string filename, string location, byte[] imgByte)
        {
            try
            {
                // Errors from the helper are logged and shown, not passed to the caller.
                ImageHelpers.SaveFile(location, imgByte, filename);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        ///  Store image file
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="imgByte"></param>
        /// <returns></returns>
        async Task<bool> IMediaService.StoreImageFile(string filename, string location, byte[] imgByte)
        {
            MediaService media = this;
            try
            {
                // Passes location as SaveImage's folder name and filename as the file's base name,
                // and returns SaveImage's true or false.
                return media.SaveImage(location, imgByte, filename);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

            return false;
        }

        public void Dispose()
        {
            // Forces a full collection of every generation instead of releasing anything held by
            // this instance.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
