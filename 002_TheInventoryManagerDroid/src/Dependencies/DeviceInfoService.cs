/*
 * Supplies a device identifier to shared code through the Xamarin.Forms DependencyService by
 * reading the serial number from Android's Build class.
 */
using Android.OS;
using System;
using TheInventoryManager.DependencyServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(TheInventoryManager.Droid.Dependencies.DeviceInfoService))]
namespace TheInventoryManager.Droid.Dependencies
{
    public class DeviceInfoService : IDeviceInfo, IDisposable
    {
        /// <summary>
        /// gets uuid of device
        /// </summary>
        /// <returns>Device's Id.</returns>
        public string GetIdentifier()
        {
            // The serial string is returned unchanged, so whatever Android reports for it reaches
            // the caller.
            return Build.Serial;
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
