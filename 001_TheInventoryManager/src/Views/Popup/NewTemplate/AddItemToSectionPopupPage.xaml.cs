/*
 * Shows a popup with a prefilled item name. When the save button is pressed with non-empty text,
 * it builds a sectionitems record from that text plus the type, section and room names given to
 * the constructor, and hands it to DictionaryService. The close button and the close label both
 * close the popup through PopupService and then raise isRefresh so the opener can react. Each
 * handler catches its own exceptions, logs them through FileManager and shows the message to the
 * user.
 */
using Rg.Plugins.Popup.Pages;
using System;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.NewTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddItemToSectionPopupPage : PopupPage, IDisposable
    {
        #region Global Variables
        /// <summary>
        /// Created in the constructor and used only by btnItemName_Clicked to persist the new item.
        /// </summary>
        DictionaryService disctionaryService;
        /// <summary>
        /// These four values are fixed at construction: itemName seeds the text box, and the other
        /// three tag the saved record.
        /// </summary>
        private string typeName;
        private string itemName;
        private string sectionName;
        private string roomName;
        #endregion

        #region Event
        /// <summary>
        /// Raised only by the two close handlers, not after a save.
        /// </summary>
        public event EventHandler isRefresh;
        #endregion

        #region Constructor
        public AddItemToSectionPopupPage(string typeName, string itemName, string sectionName, string roomName)
        {
            InitializeComponent();
            disctionaryService = new DictionaryService();

            this.typeName = typeName;
            this.itemName = itemName;
            this.sectionName = sectionName;
            this.roomName = roomName;
        }
        #endregion

        #region PopupPage

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so if the page reappears, any edited text is replaced
            // by the constructor value.
            txtItemName.Text = itemName;     
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the area outside it is tapped.
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        #endregion

        #region Button Event
        private async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Scales to 1.1 and back to 1 over 100 ms each, a short press effect that finishes
                // before the close call.
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);
                PopupService.ClosePopup();

                isRefresh.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Saves the full exception text, prefixed with a newline and an [Error] tag, then
                // shows only the exception message to the user.
                FileManager.SaveLog(Environment.NewLine + $" [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();

                isRefresh.Invoke(this, EventArgs.Empty);

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + $" [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnItemName_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Null or empty text saves nothing and leaves the button enabled; whitespace-only
                // text still passes this check.
                if (!string.IsNullOrEmpty(txtItemName.Text))
                {
                    // The button is disabled before the save so further taps do nothing, and
                    // nothing in this page enables it again.
                    btnItemName.IsEnabled = false;

                    sectionitems itemSave = new sectionitems
                    {
                        ItemName = txtItemName.Text,
                        RoomName = roomName,
                        SectionName = sectionName,
                        TypeName = typeName
                    };

                    disctionaryService.SaveSectionItems(itemSave);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + $" [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion

        public void Dispose()
        {
            // Forces a full collection of all generations; no fields are released here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
