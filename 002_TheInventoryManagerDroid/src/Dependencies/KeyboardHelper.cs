/*
 * Hides and shows the Android soft keyboard for shared Xamarin.Forms code, resolved through
 * DependencyService. Both methods take the current Forms context and fetch the InputMethodManager
 * from it. They act only when that context is an Activity: hiding targets the focused view's
 * window, while showing needs a focused view.
 */
using Android.App;
using Android.Views.InputMethods;
using System;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Application = Android.App.Application;
using Context = Android.Content.Context;
using IBinder = Android.OS.IBinder;

[assembly: Dependency(typeof(TheInventoryManager.Droid.Dependencies.KeyboardHelper))]
namespace TheInventoryManager.Droid.Dependencies
{
    public class KeyboardHelper : IKeyboardHelper, IDisposable
    {
        /// <summary>
        /// Hides the keyboard.
        /// </summary>
        public void HideKeyboard()
        {
            var context = Xamarin.Forms.Forms.Context;
            var inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
            // If either check fails, the call does nothing, so a non-Activity context raises no
            // exception here.
            if (inputMethodManager != null && context is Activity)
            {
                var activity = context as Activity;
                // With no focused view the token is null, and it is still passed to
                // HideSoftInputFromWindow.
                IBinder token = activity.CurrentFocus?.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
                // Clearing focus from the decor view afterwards means no view keeps input focus
                // once the keyboard is hidden.
                activity.Window.DecorView.ClearFocus();
            }
        }
        /// <summary>
        /// Shows the keyboard.
        /// </summary>
        public void ShowKeyboard()
        {
            try
            {
                var context = Xamarin.Forms.Forms.Context;
                var inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
                if (inputMethodManager != null && context is Activity)
                {
                    var activity = context as Activity;
                    var view = activity.CurrentFocus;
                    // ShowFlags.Forced requests the keyboard even where the system would not show
                    // it implicitly; with no focused view, nothing is shown.
                    if (view != null) inputMethodManager.ShowSoftInput(view, Android.Views.InputMethods.ShowFlags.Forced);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string s = ex.Message.ToString();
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
