/*
 * Static holder for the current custom camera view, which CustomCameraImplementation reads.
 */
using TheInventoryManager.DependencyServices;

namespace TheInventoryManager.Droid.Helper
{
    static class CustomCameraInstance
    {
        internal static ICustomCameraView CustomCameraView { get; set; }
    }
}
