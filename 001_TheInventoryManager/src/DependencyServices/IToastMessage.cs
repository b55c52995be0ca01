/*
 * Contract for showing a message as a long or short toast.
 */
namespace TheInventoryManager.DependencyServices
{
    public interface IToastMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}
