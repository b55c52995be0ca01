/*
 * Toggles the current activity's keep-screen-on window flag so shared code can stop or allow the
 * display from sleeping.
 */
using System;
using Android.Views;
using TheInventoryManager.Droid.Dependencies;
using TheInventoryManager.DependencyServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(SleepOnOffService))]
namespace TheInventoryManager.Droid.Dependencies
{
    /// <summary>
    /// Sleep On Off Service 
    /// </summary>
    public class SleepOnOffService : ISleepOnOff
        {

            /// <summary>
            /// Disables this instance.
            /// </summary>
            public void Disable()
            {
                global::Android.App.Activity currentActivity = (Android.App.Activity)Forms.Context;
                // Disable turns sleep off: setting KeepScreenOn keeps the display awake while this
                // window is visible.
                currentActivity.Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
            }

            /// <summary>
            /// Enables this instance.
            /// </summary>
            public void Enable()
            {
                global::Android.App.Activity currentActivity = (Android.App.Activity)Forms.Context;
                // Clearing the flag returns the screen timeout to the system's normal behaviour.
                currentActivity.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
            }

        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
