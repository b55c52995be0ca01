/*
 * Sets the current activity's requested screen orientation for shared Xamarin.Forms code; each
 * call overwrites the previous request.
 */
using System;
using Android.App;
using Android.Content.PM;
using TheInventoryManager.Droid.Dependencies;
using TheInventoryManager.DependencyServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(OrientationService))]
namespace TheInventoryManager.Droid.Dependencies
{
    /// <seealso cref="TheInventoryManager.DependencyServices.IOrientationService" />
    public class OrientationService : IOrientationService
        {
            /// <summary>
            /// SensorLandscape allows either landscape direction, chosen by the sensor.
            /// </summary>
            public void Landscape()
            {
                ((Android.App.Activity)Forms.Context).RequestedOrientation = ScreenOrientation.SensorLandscape;
            }

            /// <summary>
            /// Fixed portrait, ignoring the sensor.
            /// </summary>
            public void Portrait()
            {
                ((Android.App.Activity)Forms.Context).RequestedOrientation = ScreenOrientation.Portrait;
            }

            /// <summary>
            /// FullUser follows the user's rotation lock; without a lock, any of the four
            /// orientations is allowed.
            /// </summary>
            public void Unspecified()
            {
                ((Android.App.Activity)Forms.Context).RequestedOrientation = ScreenOrientation.FullUser;
            }

            public void SensorOriented()
            {
                ((Android.App.Activity)Forms.Context).RequestedOrientation = ScreenOrientation.Sensor;
            }

        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
