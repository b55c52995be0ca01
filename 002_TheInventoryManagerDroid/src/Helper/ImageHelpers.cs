/*
 * Saves image bytes to the device's public Pictures folder and prepares photos for storage by
 * shrinking, rotating and recompressing them. Both paths read settings through one shared
 * SettingsService. SaveFile writes only when the save-path setting is "1", and RotateImage chooses
 * the JPEG quality from the save-image setting. GetRotation turns the EXIF orientation tag into
 * the degree count that RotateImage applies.
 */
#region Using Directives
using System;
using System.IO;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using Java.IO;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
#endregion Using Directives
namespace TheInventoryManager.Droid.Helper
{
    //====================================
    //Purpose: Functions to get image files from devices and save to local directory
    //=====================================

    /// <summary>
    /// Class ImageHelpers.
    /// </summary>
    public static class ImageHelpers
    {
        #region Properties
        /// <summary>
        /// The settings service
        /// </summary>
        static SettingsService settingsService = new SettingsService();

        #endregion Properties

        #region Methods

        /// <summary>
        /// Saves the file.
        /// </summary>
        /// <param name="collectionName">Name of the collection.</param>
        /// <param name="imageByte">The image byte.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>string.</returns>

        public static string SaveFile(string collectionName, byte[] imageByte, string fileName)
        {
            try
            {
                settings settings;
                // The setting is looked up by its enum name; a missing row or any value other than
                // "1" skips writing, and the method returns an empty string.
                settings = settingsService.GetSettingByName(Utility.Settings.Save_path_of_Image.ToString());
                if (settings != null)
                {
                    if (settings.sValue == "1")
                    {
                        // The target folder is a subdirectory named after the collection under the
                        // shared Pictures directory, e.g. Pictures/<collectionName>.
                        Java.IO.File file = new Java.IO.File(
                           Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), collectionName);

                        if (!file.Exists())
                        {
                            file.Mkdirs();
                        }
                        Java.IO.File _file = new Java.IO.File(file, fileName + ".jpeg");
                        // The ".jpeg" extension is added here, so callers pass a bare name; an
                        // existing file with that name is overwritten.
                        System.IO.File.WriteAllBytes(_file.Path, imageByte);
                        return _file.Path;

                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " +  ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            // This is reached both when saving is disabled and after a caught exception, so the
            // return value alone cannot tell these cases apart.
            return string.Empty;
        }


        /// <summary>
        /// Rotate bitmap to form correct image path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static byte[] RotateImage(string path)
        {
            byte[] byteArray;
            Bitmap srcBitmap = BitmapFactory.DecodeFile(path);
            int rotation = GetRotation(path);
            // Both sides are scaled to a quarter, e.g. a 4000x3000 photo becomes 1000x750; the
            // cast to int drops any fraction.
            double width = srcBitmap.Width * 0.25;
            double height = srcBitmap.Height * 0.25;
            Bitmap _bitmap = Bitmap.CreateScaledBitmap(srcBitmap, (int)width, (int)height, true);

            Bitmap bitmap = _bitmap;
            // When a rotation is applied, the scaled bitmap is copied into a rotated one and the
            // intermediate is released at once; otherwise bitmap and _bitmap are the same object.
            if (rotation != 0)
            {
                Matrix matrix = new Matrix();
                matrix.PostRotate(rotation);
                bitmap = Bitmap.CreateBitmap(_bitmap, 0, 0, _bitmap.Width, _bitmap.Height, matrix, true);
                _bitmap.Recycle();
                _bitmap.Dispose();
            }
            settings objSettings;
            objSettings = settingsService.GetSettingByName(Utility.Settings.Save_Image.ToString());
            // Common.ImageQuality changes only when the setting matches Medium, Low or Custom;
            // with no match or no setting, the previous value stays.
            if (objSettings != null)
            {
                if (objSettings.sValue == Convert.ToString((int)ImageQuality.Medium))
                {
                    Common.ImageQuality = ImageQuality.Medium;
                }
                else if (objSettings.sValue == Convert.ToString((int)ImageQuality.Low))
                {
                    Common.ImageQuality = ImageQuality.Low;
                }
                else if (objSettings.sValue == Convert.ToString((int)ImageQuality.Custom))
                {
                    Common.ImageQuality = ImageQuality.Custom;
                }
            }

            using (MemoryStream stream = new MemoryStream())
            {
                // Output is always JPEG, with the quality number taken from Common.Image_Quality.
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, Common.Image_Quality, stream);
                byteArray = stream.ToArray();
            }
            // The decoded source and the final bitmap are recycled and disposed before returning,
            // since only the byte array leaves this method.
            srcBitmap.Recycle();
            bitmap.Recycle();
            srcBitmap.Dispose();
            bitmap.Dispose();
            System.GC.Collect();
            return byteArray;
        }

        /// <summary>
        /// Gets the rotation.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>int.</returns>
        private static int GetRotation(string filePath)
        {
            using (ExifInterface exif = new ExifInterface(filePath))
            {
                // A missing orientation tag defaults to Normal; only the three plain rotations map
                // to degrees, so mirrored or transposed orientations give 0.
                switch ((Orientation)exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal))
                {
                    case Android.Media.Orientation.Rotate90:
                        return 90;
                    case Android.Media.Orientation.Rotate180:
                        return 180;
                    case Android.Media.Orientation.Rotate270:
                        return 270;
                    default:
                        return 0;
                }
            }
        }

        #endregion Methods
    }
}
