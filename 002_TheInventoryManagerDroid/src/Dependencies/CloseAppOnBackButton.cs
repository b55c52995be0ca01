/*
 * Registers an Android implementation of the close-app interface with the Xamarin.Forms
 * DependencyService, so shared code can shut the app down from the back button.
 */
using System;
using Android.App;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Utility;
using Xamarin.Forms;

[assembly: Dependency(typeof(TheInventoryManager.Droid.Dependencies.CloseAppOnBackButton))]
namespace TheInventoryManager.Droid.Dependencies
{
    public class CloseAppOnBackButton : ICloseAppOnBackButton, IDisposable
    {
        /// <summary>
        /// Closes the App
        /// </summary>
        public void CloseApp()
        {
            try
            {
                // The cast assumes the Forms context is an Activity; if it is not, the
                // InvalidCastException is handled by the catch below.
                Activity activity = (Activity)Xamarin.Forms.Forms.Context;
                activity.FinishAffinity();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Releases the memory.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

    }
}
