/*
 * Which camera to use: None, Front or Back, valued 0 to 2.
 */
namespace TheInventoryManager.Helpers
{
    public enum CameraSelection
    {
        None,
        Front,
        Back
    };
}
