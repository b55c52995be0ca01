/*
 * Contract for a service exposing its custom camera view.
 */
namespace TheInventoryManager.DependencyServices
{
    public interface ICustomCamera
    {
        ICustomCameraView CustomCameraView { get; }
    }
}
