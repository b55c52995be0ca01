/*
 * Converts between the app's camera and image types and Android's: camera selection to hardware
 * facing, surface rotation to the app's orientation enum, and JPEG bytes to and from Bitmap.
 */
using Android.Graphics;
using System.IO;
using TheInventoryManager.Helpers;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Droid.Helper
{
    public static class ExtensionMethods
    {
        public static Android.Hardware.CameraFacing ToCameraFacing(this CameraSelection cameraSelection)
        {
            // Any selection other than Front maps to the back camera.
            if (cameraSelection == CameraSelection.Front)
            {
                return Android.Hardware.CameraFacing.Front;
            }
            return Android.Hardware.CameraFacing.Back;
        }

        public static CameraOrientation ToCameraOrientation(this Android.Views.SurfaceOrientation surfaceOrientation)
        {
            switch (surfaceOrientation)
            {
                case Android.Views.SurfaceOrientation.Rotation0:
                    return CameraOrientation.Rotation0;

                case Android.Views.SurfaceOrientation.Rotation90:
                    return CameraOrientation.Rotation90;

                case Android.Views.SurfaceOrientation.Rotation180:
                    return CameraOrientation.Rotation180;

                case Android.Views.SurfaceOrientation.Rotation270:
                    return CameraOrientation.Rotation270;

                // Unrecognized rotation values fall back to Rotation0 instead of throwing.
                default:
                    return CameraOrientation.Rotation0;
            }
        }

        /// <summary>
        /// Convert bytes into bitmap
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static Bitmap ToBitmap(this byte[] bytes)
        {
            // DecodeByteArray reads the whole array from offset 0; a null array throws when
            // bytes.Length is read.
            return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Convert bitmap into byte[]
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static byte[] ToBytes(this Bitmap bitmap)
        {
            byte[] byteArray;
            using (MemoryStream stream = new MemoryStream())
            {
                // Quality 100 is the highest JPEG setting, so this does the least compression; the
                // output is JPEG whatever format the bitmap came from.
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                byteArray = stream.ToArray();
            }
            return byteArray;
        }
    }
}
