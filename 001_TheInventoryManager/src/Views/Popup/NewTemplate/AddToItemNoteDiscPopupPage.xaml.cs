/*
 * A popup for adding an item name, colour, condition and extent to the dictionary store. The
 * constructor receives the four values, the room, section and type context, and four flags. Each
 * flagged value has its entry and add button locked. OnAppearing copies the values into the
 * entries. Each add button saves its entry's text through the shared DictionaryService and then
 * stays disabled. Both close paths dismiss the popup through PopupService and then raise
 * isRefresh. Every handler logs exceptions through FileManager and shows the message through
 * Common.DisplayErrorMessage.
 */
using Rg.Plugins.Popup.Services;
using System;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.NewTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddToItemNoteDiscPopupPage : Rg.Plugins.Popup.Pages.PopupPage, IDisposable
    {
        /// <summary>
        /// The first four hold the initial entry texts. roomName, sectionName and typeName are
        /// never displayed and are only copied into a saved item record.
        /// </summary>
        private string itemName, colour, conditions, extent, roomName, sectionName, typeName;
        /// <summary>
        /// When a flag is true, the constructor disables the matching entry and add button, so that
        /// value can be viewed but not added.
        /// </summary>
        private bool isExistItem, isExistColor, isExistCondition, isExistExtent;
        DictionaryService disctionaryService = new DictionaryService();
        /// <summary>
        /// Raised right after ClosePopup by both bntClose_Clicked and lblClosePopup_Tapped, so the
        /// opener can react once the popup is dismissed.
        /// </summary>
        public event EventHandler isRefresh;
        public AddToItemNoteDiscPopupPage(string itemName, string colour, string conditions, string extent, string roomName, string sectionName,string typeName,bool isExistItem,bool isExistColor, bool isExistCondition, bool isExistExtent)
        {
            InitializeComponent();
            this.itemName = itemName;
            this.colour = colour;
            this.conditions = conditions;
            this.extent = extent;
            this.roomName = roomName;
            this.sectionName = sectionName;
            this.typeName = typeName;
            this.isExistItem = isExistItem;
            this.isExistColor = isExistColor;
            this.isExistCondition = isExistCondition;
            this.isExistExtent = isExistExtent;

            // Locking happens in the constructor, before OnAppearing fills the texts. A flagged
            // value is still shown but is read-only.
            if(isExistItem)
            {
                this.txtItemName.IsEnabled = false;
                this.btnAddItem.IsEnabled = false;
            }
            if (isExistColor)
            {
                this.txtColour.IsEnabled = false;
                this.btnAddColour.IsEnabled = false;
            }
            if (isExistCondition)
            {
                this.txtCondition.IsEnabled = false;
                this.btnAddCondition.IsEnabled = false;
            }
            if (isExistExtent)
            {
                this.txtExtent.IsEnabled = false;
                this.btnAddExtent.IsEnabled = false;
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing runs on every appearance, so any text typed before the popup reappears
            // is replaced by the constructor values.
            this.txtItemName.Text = itemName;
            this.txtColour.Text = colour;
            this.txtCondition.Text = conditions;
            this.txtExtent.Text = extent;
        }
        #region Overrides
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        /// <summary>
        /// Returning false keeps the popup open when the area outside it is tapped. It closes only
        /// through the close button, the label or the back button.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
        #endregion

        #region Methods and private handler

        /// <summary>
        /// Load form Annimation.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                // A duration of 0 snaps the content to scale 0 at once, so the next call can grow
                // it to full size over 500 ms with a bounce.
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnAddItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Null or empty text saves nothing and leaves the button enabled. Text made only
                // of spaces passes this check and is saved as typed.
                if (!string.IsNullOrEmpty(this.txtItemName.Text))
                {
                    // The button is disabled before the save, so further taps raise no Clicked
                    // event. Nothing re-enables it, even if the save throws.
                    this.btnAddItem.IsEnabled = false;
                    // Only the item record carries room, section and type. The colour, condition
                    // and extent records hold just their text.
                    sectionitems objSectionItems = new sectionitems();
                    objSectionItems.ItemName = this.txtItemName.Text;
                    objSectionItems.RoomName = this.roomName;
                    objSectionItems.SectionName = this.sectionName;
                    objSectionItems.TypeName = this.typeName;
                    this.disctionaryService.SaveSectionItems(objSectionItems);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void btnAddColour_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Colour follows the same pattern as item: check, disable, then save a
                // single-field record.
                if (!string.IsNullOrEmpty(this.txtColour.Text))
                {
                    this.btnAddColour.IsEnabled = false;
                    colour objColour = new colour();
                    objColour.Colour = this.txtColour.Text;
                    this.disctionaryService.SaveColour(objColour);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void btnAddCondition_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Condition uses the same check, disable and save pattern as item and colour.
                if (!string.IsNullOrEmpty(this.txtCondition.Text))
                {
                    this.btnAddCondition.IsEnabled = false;
                    conditions objCondition = new conditions();
                    objCondition.Condition = this.txtCondition.Text;
                    this.disctionaryService.SaveCondition(objCondition);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void btnAddExtent_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Extent uses the same pattern again, saving through SaveExtend.
                if (!string.IsNullOrEmpty(this.txtExtent.Text))
                {
                    this.btnAddExtent.IsEnabled = false;
                    extent objExtent = new extent();
                    objExtent.Extent = this.txtExtent.Text;
                    this.disctionaryService.SaveExtend(objExtent);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Handle for click event on close button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A short pulse plays first: 100 ms up to 1.1 and 100 ms back to 1, so the popup
                // closes about 200 ms after the tap.
                await this.bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await this.bntClose.ScaleTo(1, 100, Easing.Linear);

                PopupService.ClosePopup();
                isRefresh(this, EventArgs.Empty);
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
                // The label closes at once, with no pulse, then raises isRefresh the same way as
                // the close button.
                PopupService.ClosePopup();
                isRefresh(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
        public void Dispose()
        {

            // Dispose releases no fields itself. It forces a full collection across every
            // generation up to GC.MaxGeneration.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
