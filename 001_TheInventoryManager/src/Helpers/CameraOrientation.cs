/*
 * Camera rotation in degrees, with Automatic as -1; None and Rotation0 both equal 0.
 */
namespace TheInventoryManager.Helpers
{
    public enum CameraOrientation
    {
        None,
        Automatic = -1,
        Rotation0 = 0,
        Rotation90 = 90,
        Rotation180 = 180,
        Rotation270 = 270
    };
}
