/*
 * Popup page that closes itself when Cancel or OK is tapped and tells refresh subscribers the
 * choice, with OK passing true and Cancel false.
 */
using TheInventoryManager.Utility;
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.LoginAlert
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginAlertPopupPage : PopupPage
    {
        public event EventHandler refresh;
        public LoginAlertPopupPage()
        {
            InitializeComponent();
        }
        void Cancel_Tapped(object sender, EventArgs e)
        {
            NavigateBack(false);
        }
        void OK_Tapped(object sender, EventArgs e)
        {
            NavigateBack(true);
        }

        public void NavigateBack(bool isUpdateDetail)
        {
            PopupService.ClosePopup();
            // Handlers receive the choice as the boxed bool sender, since the event args are null.
            refresh?.Invoke(isUpdateDetail, null);
        }
    }
}
