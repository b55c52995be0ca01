/*
 * Contract for a service reporting camera access permission as text.
 */
namespace TheInventoryManager.DependencyServices
{
    public interface ICameraPermission
    {
        string GetCamaraAccessPermission();
    }
}
