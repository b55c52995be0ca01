/*
 * Shows a popup for one type name with a quantity picker filled from Common.qty and a button that
 * opens an action sheet of item names for that type; the chosen name is copied into the
 * description field. The item names are fetched once in the constructor through
 * SectionItemService, so the sheet lists whatever that call returned when the page was built.
 * Every handler wraps its work in try/catch, writes the full exception to the log through
 * FileManager and shows only its message through Common. The close button, save button and close
 * label all dismiss the popup through PopupService, while background taps are ignored.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.KeyExchange
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddKeyExchangePopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Names listed in the action sheet; set to an empty list before loading, so a failed
        /// lookup leaves the sheet with no items rather than a null list.
        /// </summary>
        List<string> itemName;
        Services.SectionItemService sectionItemService = new Services.SectionItemService();
        string typeName = "";
        List<string> qty;
        public AddKeyExchangePopupPage(string typeName)
        {
            InitializeComponent();
            this.typeName = typeName;
            itemName = new List<string>();
            lblKeyName.Text = this.typeName;
            qty = Common.qty;
            // ToList hands the picker a new list instead of the shared Common.qty instance itself.
            drpQty.ItemsSource = qty.ToList();
            // Starts with no quantity chosen.
            drpQty.SelectedIndex = -1;
            // Runs after itemName is initialised and lblKeyName is set, so an exception here only
            // logs and reports without leaving fields null.
            GetItemNameByTypeName(this.typeName);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public void GetItemNameByTypeName(string typeName)
        {
            try
            {
                // Replaces the whole list; if the service throws, the previous value is kept.
                itemName = sectionItemService.GetSectionItemName(typeName);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Override method to prevent popup closed on background click.
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackgroundClicked()
        {
            // Return false if you want to disable clicking
            return false;
        }

        /// <summary>
        /// Override method to handle the back button pressed.
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        private void txtDescription_Completed(object sender, EventArgs e)
        {
            try
            {
                // Completing the description entry moves focus straight on to the comments entry.
                txtComments.Focus();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void btnKeys_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Scales the button to 110% and back over 100 ms each as tap feedback; both are
                // awaited, so the sheet opens only after the animation ends.
                await btnKeys.ScaleTo(1.1, 100, Easing.Linear);
                await btnKeys.ScaleTo(1, 100, Easing.Linear);
                // The title is the type name, with "Cancel" as the cancel button, no destructive
                // button and one option per item name.
                string resultValue = await DisplayActionSheet(typeName, "Cancel", null, itemName.ToArray());
                // The sheet returns the cancel text when Cancel is chosen and null when it is
                // dismissed another way; in both cases the description is left unchanged.
                if (resultValue != "Cancel" && resultValue!=null)
                {
                    txtDescription.Text = resultValue.ToString();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void drpQty_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (drpQty.SelectedIndex >= 0)
                {
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnPhotos_Clicked(object sender, EventArgs e)
        {

        }

        private async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);
                // Closes the popup after the same scale feedback that the save button uses.
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.Linear);
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Closes the popup at once, with no animation, unlike the two buttons.
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            // Forces a blocking garbage collection of every generation each time Dispose is
            // called.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
