/*
 * Contract for a service that launches the app store.
 */
namespace TheInventoryManager.DependencyServices
{
    public interface IMSStore
    {
        void LounchAppStore();
    }
}
