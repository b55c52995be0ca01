/*
 * Exposes the camera view stored in the static CustomCameraInstance holder through the
 * ICustomCamera interface.
 */
using TheInventoryManager.DependencyServices;

namespace TheInventoryManager.Droid.Helper
{
    public class CustomCameraImplementation : ICustomCamera
    {
        public ICustomCameraView CustomCameraView => CustomCameraInstance.CustomCameraView;
    }
}
