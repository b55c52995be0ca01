/*
 * Launcher activity shown with the splash theme; after a half-second delay it starts MainActivity
 * and finishes itself, so pressing back does not return to the splash screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace TheInventoryManager.Droid
{
    [Activity(Label = "TIM", Icon = "@mipmap/icon", Theme = "@style/splashscreen", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class SplashActivity : Activity
    {
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            await System.Threading.Tasks.Task.Delay(500);
            this.StartActivity(typeof(MainActivity));
            this.Finish();
        }
    }
}
