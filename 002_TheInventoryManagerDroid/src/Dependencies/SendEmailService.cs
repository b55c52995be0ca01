/*
 * Saves an image's bytes as Image.jpeg in the public DCIM folder, then opens the device's email
 * composer with that file attached and a fixed subject. SendMail does the work through
 * ReadWriteStream. Errors in either method are logged and shown to the user rather than thrown.
 */
using System;
using Android.Webkit;
using Xamarin.Essentials;
using TheInventoryManager.Droid.Dependencies;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Utility;
using System.IO;
using Xamarin.Forms;
using Android.OS;
using System.Web;
using Java.IO;

[assembly: Dependency(typeof(SendEmailService))]
namespace TheInventoryManager.Droid.Dependencies
{
    public class SendEmailService : IEmailSend
    {
        /// <summary>
        /// Sends the mail.
        /// </summary>
        /// <param name="image">The image.</param>
        public async void SendMail(byte[] image)
        {
            // This is an async void method, so callers cannot await it or observe its failures,
            // which are handled here.
            try
            {
                // Email attachments and file sharing are experimental in Xamarin.Essentials and
                // are enabled before the attachment is built.
                Xamarin.Essentials.ExperimentalFeatures.Enable(Xamarin.Essentials.ExperimentalFeatures.EmailAttachments, Xamarin.Essentials.ExperimentalFeatures.ShareFileRequest);

                Java.IO.File dic = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDcim);
                // Every call reuses the same file name, so the previous image is replaced.
                var destinationPath = Path.Combine(dic.AbsolutePath, "Image.jpeg");

                using (Stream readStream = new MemoryStream(image))
                {
                    // Create truncates an existing file, so no trailing bytes from a longer
                    // earlier image remain.
                    FileStream writeStream = new FileStream(destinationPath, FileMode.Create, FileAccess.ReadWrite);
                    // ReadWriteStream closes the file stream, so the file is complete before the
                    // composer reads it.
                    ReadWriteStream(readStream, writeStream);
                }

                var emailMessenger = new Xamarin.Essentials.EmailMessage
                {
                    Subject = "Inventory Image"
                };

                emailMessenger.Attachments.Add(new Xamarin.Essentials.EmailAttachment(destinationPath));
              
                await Xamarin.Essentials.Email.ComposeAsync(emailMessenger);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Reads the write stream.
        /// </summary>
        /// <param name="readStream">The read stream.</param>
        /// <param name="writeStream">The write stream.</param>
        private void ReadWriteStream(Stream readStream, Stream writeStream)
        {
            try
            {
                // The buffer is as large as the whole source, so one Read normally copies
                // everything; the loop ends when Read returns 0.
                int Length = (int)readStream.Length;
                Byte[] buffer = new Byte[Length];
                int bytesRead = readStream.Read(buffer, 0, Length);
                while (bytesRead > 0)
                {
                    writeStream.Write(buffer, 0, bytesRead);
                    bytesRead = readStream.Read(buffer, 0, Length);
                }
                // Both streams are closed here, including the file stream created by the caller.
                readStream.Close();
                writeStream.Close();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
