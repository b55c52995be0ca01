/*
 * Holds one public Grid field, created with each Menu instance.
 */
using Xamarin.Forms;

namespace TheInventoryManager.Views.MasterPage
{
    public class Menu
    {
        public Grid btnName = new Grid();
    }
}
