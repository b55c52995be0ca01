/*
 * Contract for a service returning a device identifier string.
 */
namespace TheInventoryManager.DependencyServices
{
    public interface IDeviceInfo
    {
        string GetIdentifier();
    }
}
