using System;
using System.IO;
using Xamarin.Forms;

namespace TheInventoryManager.Views.Popup
{
    /// <summary>
    /// Shows one tenant comment photo (Base64); a tap outside closes it.
    /// </summary>
    public class TenantCommentPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public TenantCommentPopupPage(string photoBase64)
        {
            byte[] photo = Convert.FromBase64String(photoBase64);
            Content = new Image { Source = ImageSource.FromStream(() => new MemoryStream(photo)), Margin = 20 };
        }
    }
}
