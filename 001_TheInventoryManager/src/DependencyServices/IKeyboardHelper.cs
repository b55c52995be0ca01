/*
 * Contract for a service that shows or hides the keyboard.
 */
namespace TheInventoryManager.DependencyServices
{
    public interface IKeyboardHelper
    {
        void ShowKeyboard();
        void HideKeyboard();
    }
}
