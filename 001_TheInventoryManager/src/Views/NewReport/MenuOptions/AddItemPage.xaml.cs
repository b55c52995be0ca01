/*
 * Edits one room item. In edit mode the constructor loads the stored invdata and fills the pickers
 * and text fields; otherwise invData stays null until the first successful SaveItem inserts the
 * item. Dictionary popups return their choice through ApplyText. The cleaning, maintenance and
 * photo buttons each save the item first, because their records are keyed on its item_id. SaveItem
 * is the one write path: it validates the fields, builds or updates invData, and after an insert
 * reads the row back so later saves update it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.NewReport.Room;
using TheInventoryManager.Views.Popup.AppendReplace;
using TheInventoryManager.Views.Popup.CleaningAndMaintenance;
using TheInventoryManager.Views.Popup.Commnet;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    /// <summary>
    /// Adds or edits one item of a room (an invdata row): section, type, description, quantity,
    /// colour, condition, extent and comments, with its cleaning / maintenance actions and photos.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddItemPage : ContentPage
    {
        int inventoryId;
        string roomLabel;
        string roomName;
        bool isExported;
        /// <summary>
        /// Null means the item is not stored yet; SaveItem checks this to choose between insert and
        /// update, and sets it after an insert.
        /// </summary>
        invdata invData;
        SectionItemService sectionItemService = new SectionItemService();
        ActionService actionService = new ActionService();

        /// <summary>
        /// New item: isEdit is false, so nothing is loaded and the section picker stays enabled.
        /// </summary>
        public AddItemPage(int inventoryId, string roomLabel, string roomName, int? itemId, bool isExported, string type, string reportLayout, int accountNo)
            : this(inventoryId, roomLabel, roomName, itemId, isExported, type, reportLayout, accountNo, false, null, null)
        {
        }

        public AddItemPage(int inventoryId, string roomLabel, string roomName, int? itemId, bool isExported, string type, string reportLayout, int accountNo, bool isEdit, string sectionName, string typeName, ReviewViewModel reviewViewModel = null)
        {
            InitializeComponent();
            this.inventoryId = inventoryId;
            this.roomLabel = roomLabel;
            this.roomName = roomName;
            this.isExported = isExported;
            lblTitle.Text = roomLabel;

            invData = isEdit ? sectionItemService.GetItemByItemId(inventoryId, itemId, sectionName, typeName) : null;
            // With keeps the stored section in the list even when this room's dictionary lacks it,
            // so selecting it below works.
            drpSection.ItemsSource = With(sectionItemService.GetAllsectionName(roomName), invData?.SectionName);
            if (invData != null)
            {
                // The services update everything of an item but its section.
                drpSection.SelectedItem = invData.SectionName;
                drpSection.IsEnabled = false;
                drpType.SelectedItem = invData.TypeName;
                txtItemName.Text = invData.ItemName;
                // A quantity of -1 shows as an empty box; SaveItem writes -1 back when the box
                // does not hold a whole number.
                txtQty.Text = invData.Qty == -1 ? null : Convert.ToString(invData.Qty);
                txtColour.Text = invData.Colour;
                txtCondition.Text = invData.Condition;
                txtExtent.Text = invData.AdditionalComments;
                txtNotes.Text = invData.Notes;
                chkPortableAppliance.IsChecked = invData.IsPortableAppliance;
            }
        }

        /// <summary>
        /// Adds the name to the same list it returns; a null or empty name, or one already in the
        /// list, leaves the list unchanged.
        /// </summary>
        static List<string> With(List<string> names, string name)
        {
            if (!string.IsNullOrEmpty(name) && !names.Contains(name))
                names.Add(name);
            return names;
        }

        void drpSection_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The type list follows the chosen section and keeps the stored type of an edited item
            // selectable.
            drpType.ItemsSource = With(sectionItemService.GetAllsectionType(roomName, drpSection.SelectedItem as string), invData?.TypeName);
        }

        /// <summary>
        /// Puts a dictionary choice into a field: appended or replacing, as chosen in the popup, or
        /// asked here when the preference is to choose each time (isDefault).
        /// </summary>
        async void ApplyText(InputView field, object selected, EventArgs e, string question)
        {
            var text = selected as string;
            var para = e as EventPara;
            // Nothing is applied when the popup sends something other than a string.
            if (text == null)
                return;
            // Without an EventPara the choice replaces the field; with one, Append_All means
            // append.
            bool append = para != null && para.AppendReplace == (int)TextAppendReplace.Append_All;
            // When the preference is to ask each time, the alert appears only if the field already
            // has text; "Append" returns true.
            if (para != null && para.isDefault && !string.IsNullOrEmpty(field.Text))
                append = await DisplayAlert(ResourceMessage.notification, question, "Append", "Replace");
            // Appending to an empty field just sets the text. With "Cracked" in the field and
            // "Stained" chosen, append gives "Cracked, Stained" and replace gives "Stained".
            field.Text = append && !string.IsNullOrEmpty(field.Text) ? field.Text + ", " + text : text;
        }

        void btnItemDesc_Clicked(object sender, EventArgs e)
        {
            // The descriptions offered depend on the room and on the section and type selected
            // now; either selection may be null here.
            var popup = new ItemDescriptionPopupPage(sectionItemService.GetItemName(roomName, drpSection.SelectedItem as string, drpType.SelectedItem as string).ToArray());
            popup.isRefresh += (s1, e1) => ApplyText(txtItemName, s1, e1, ResourceMessage.appendRelace);
            PopupNavigation.PushAsync(popup, true);
        }

        void btnColour_Clicked(object sender, EventArgs e)
        {
            var popup = new ItemColourPopupPage(sectionItemService.GetColour().ToArray());
            popup.isRefresh += (s1, e1) => ApplyText(txtColour, s1, e1, ResourceMessage.appendReplaceColor);
            PopupNavigation.PushAsync(popup, true);
        }

        void btnCondition_Clicked(object sender, EventArgs e)
        {
            var popup = new ItemConditionPopupPage(sectionItemService.GetConditions().ToArray());
            popup.isRefresh += (s1, e1) => ApplyText(txtCondition, s1, e1, ResourceMessage.appendReplaceCondition);
            PopupNavigation.PushAsync(popup, true);
        }

        void btnExtent_Clicked(object sender, EventArgs e)
        {
            var popup = new ItemExtentPopupPage(sectionItemService.GetExtent().ToArray());
            popup.isRefresh += (s1, e1) => ApplyText(txtExtent, s1, e1, ResourceMessage.appendReplaceExtent);
            PopupNavigation.PushAsync(popup, true);
        }

        void btnNotes_Clicked(object sender, EventArgs e)
        {
            var popup = new CommentPopupPage(txtNotes.Text);
            // The note popup's text replaces the notes; when it sends no EventPara or a null
            // NoteText, the notes are kept.
            popup.isRefresh += (s1, e1) => txtNotes.Text = (e1 as EventPara)?.NoteText ?? txtNotes.Text;
            PopupNavigation.PushAsync(popup, true);
        }

        void btnCleaning_Clicked(object sender, EventArgs e)
        {
            // The item must be saved so that invData and its item_id exist for the action lookup;
            // a failed save opens no popup.
            if (SaveItem())
            {
                var popup = new CleanSchedulePopupPage(GetAction(BasicDictionaryType.CleaningSchedule));
                // The popup raises isRefresh as it closes; the action is read again at the next tap.
                popup.isRefresh += (s1, e1) => { };
                PopupNavigation.PushAsync(popup, true);
            }
        }

        void btnMaintenance_Clicked(object sender, EventArgs e)
        {
            if (SaveItem())
            {
                var popup = new MaintenancePopupPage(GetAction(BasicDictionaryType.MaintenanceSchedule));
                popup.isRefresh += (s1, e1) => { };
                PopupNavigation.PushAsync(popup, true);
            }
        }

        /// <summary>
        /// Returns the stored action of this type for the item, or a new Actions with the report
        /// id, item id and type, which is not saved here. It relies on invData being set, which a
        /// true SaveItem ensures.
        /// </summary>
        Actions GetAction(BasicDictionaryType actionType)
        {
            return actionService.GetActionByItemId(inventoryId, invData.item_id, (int)actionType)
                ?? new Actions { InventoryID = inventoryId, ItemID = invData.item_id, ActionType = (int)actionType };
        }

        void btnPhotos_Clicked(object sender, EventArgs e)
        {
            // Photos are kept against the item's id, so the item is saved first.
            if (SaveItem())
                Navigation.PushAsync(new AddItemPhotoPage(inventoryId, roomName, roomLabel, invData.SectionName, invData.TypeName, invData.ItemName, invData.item_id));
        }

        async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The page closes only after a successful save; after a failed check the user
                // stays on the page, and the reason has already been shown.
                if (SaveItem())
                {
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved, 2);
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Inserts the item (new id = the report's highest item id + 1) or updates it; false, with
        /// the reason shown, when the report is exported or a required field is empty.
        /// </summary>
        bool SaveItem()
        {
            // Checks run in this order and the first failure shows its message: exported report,
            // then section, type and description.
            if (isExported)
            {
                Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                return false;
            }
            if (drpSection.SelectedItem == null)
            {
                Common.DisplayInfoMessage(ResourceMessage.requiredSectionName);
                return false;
            }
            if (drpType.SelectedItem == null)
            {
                Common.DisplayInfoMessage(ResourceMessage.requiredTypeName);
                return false;
            }
            if (string.IsNullOrWhiteSpace(txtItemName.Text))
            {
                Common.DisplayInfoMessage(ResourceMessage.requiredItemDescription);
                return false;
            }

            // isNew is taken before invData is built below, so the branch at the end still knows
            // to insert.
            bool isNew = invData == null;
            if (isNew)
            {
                // The new id is one above the report's current highest, so 7 gives 8; section,
                // room and time added are set only here and never on update.
                invData = new invdata
                {
                    InventoryID = inventoryId,
                    item_id = sectionItemService.GetItemIdByInvData(inventoryId) + 1,
                    RoomName = roomName,
                    RoomLabel = roomLabel,
                    SectionName = drpSection.SelectedItem.ToString(),
                    DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB")))
                };
            }
            invData.TypeName = drpType.SelectedItem.ToString();
            invData.ItemName = txtItemName.Text.Trim();
            // A blank or non-numeric quantity is stored as -1.
            invData.Qty = int.TryParse(txtQty.Text, out int qty) ? qty : -1;
            invData.Colour = txtColour.Text;
            invData.Condition = txtCondition.Text;
            invData.AdditionalComments = txtExtent.Text;
            invData.Notes = txtNotes.Text;
            invData.IsPortableAppliance = chkPortableAppliance.IsChecked;

            // Existing items are updated, and the service result is returned.
            if (!isNew)
                return sectionItemService.UpdateRoomItemPhotoInvData(invData, invData.item_id);
            if (!sectionItemService.SaveItemInvData(invData))
            {
                // A failed insert resets invData, so the next save tries to insert again instead
                // of updating.
                invData = null;
                return false;
            }
            // Read back for the row id (d_id) that later updates match on.
            invData = sectionItemService.GetItemByItemId(inventoryId, invData.item_id, invData.SectionName, invData.TypeName);
            // Once the item is stored, its section cannot be changed from this page.
            drpSection.IsEnabled = false;
            return true;
        }
    }
}
