/*
 * Contract for a service exposing paired Enable and Disable calls.
 */
namespace TheInventoryManager.DependencyServices
{
    public interface ISleepOnOff
    {
        void Enable();
        void Disable();
    }
}
