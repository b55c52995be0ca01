/*
 * Stamps photos, drives the busy indicator and signs in again, for the pages to share.
 * DrawTextOnImage does its work off the calling thread and returns the JPEG bytes to store.
 * Authenticate puts the new token and account number into Common for the API calls that follow.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SkiaSharp;
using TheInventoryManager.Domain.Server;
using Xamarin.Forms;

namespace TheInventoryManager.Utility
{
    /// <summary>Stamps a photo with the date it was taken, as every photo page stores it.</summary>
    public static class PhotoProcessing
    {
        /// <summary>Compresses the photo and writes its taken date (else now) at the bottom right, in yellow.</summary>
        public static Task<byte[]> DrawTextOnImage(byte[] image, string imagePath, DateTime? takenDate)
        {
            return Task.Run(() =>
            {
                // The photo is resized first, so the stamp is drawn on the final pixels and its
                // 15-pixel text keeps the same size whatever the camera's resolution.
                using (SKBitmap bitmap = SKBitmap.Decode(Common.CompressImage(image)))
                using (SKCanvas canvas = new SKCanvas(bitmap))
                using (var paint = new SKPaint { Style = SKPaintStyle.StrokeAndFill, Color = new SKColor(255, 255, 0), StrokeWidth = 0.6F, TextSize = 15, IsAntialias = true, TextAlign = SKTextAlign.Right })
                {
                    // With a path, the file's write time wins, and takenDate is the fallback when
                    // the file is gone; without a path, takenDate is used directly.
                    DateTime? date = string.IsNullOrEmpty(imagePath) ? takenDate : Common.GetTakenDateFromImage(imagePath) ?? takenDate;
                    // The text is right-aligned, so x is its right edge, 10 pixels in from the
                    // right; y is the baseline, 5 pixels above the bottom.
                    canvas.DrawText((date ?? DateTime.Now).ToString("dd MMM yyyy hh:mm"), bitmap.Width - 10, bitmap.Height - 5, paint);
                    using (var snap = SKImage.FromBitmap(bitmap))
                        return snap.Encode(SKEncodedImageFormat.Jpeg, 100).ToArray();
                }
            });
        }
    }

    /// <summary>The busy indicator of the photo pages.</summary>
    public static class LoadingProcessing
    {
        public static void bindGIF(WebView view)
        {
            view.Source = new HtmlWebViewSource { Html = "<html><body style='margin:0;text-align:center'>Loading...</body></html>" };
        }

        /// <summary>
        /// Returns a finished task so that callers can await it like other work.
        /// </summary>
        public static Task Show()
        {
            UserDialogs.Instance.ShowLoading("Loading...");
            return Task.CompletedTask;
        }

        public static Task Hide()
        {
            UserDialogs.Instance.HideLoading();
            return Task.CompletedTask;
        }
    }

    /// <summary>Signs in again before online work, so that the session's token is fresh.</summary>
    public static class LoginProcessing
    {
        public static async Task<bool> Authenticate(string userName, string password)
        {
            var response = await Common.userAPI.Authentication(userName, password, false, Common.DeviceId);
            // An error is shown only when the server answered with a failure; a null response
            // returns false without a message.
            if (response != null && !response.IsSucess)
                _ = Common.DisplayErrorMessage(response.ErrorMessage);
            // Success needs a LoginUser value whose Result equals isLogin.OK.
            if (response == null || !response.IsSucess || !(response.Value is LoginUser user) || user.Result != isLogin.OK.ToString())
                return false;
            Common.Token = user.Token;
            Common.AccountNumber = user.AccountNumber;
            return true;
        }
    }
}
