using Rg.Plugins.Popup.Services;

namespace TheInventoryManager.Utility
{
    public static class PopupService
    {
        /// <summary>Closes the popup on top, if one is open.</summary>
        public static void ClosePopup()
        {
            if (PopupNavigation.PopupStack.Count > 0)
                PopupNavigation.PopAsync();
        }
    }
}
