/*
 * Handles the actions on single rows of the dictionary list: reloading the list for the chosen
 * category, opening the edit popup, and confirming and running a delete. A long-press menu item
 * goes through OnContextActionClicked to OnDictionaryOptionSelected, which pushes either an edit
 * popup or a delete confirmation. Each popup raises isRefresh to call back into this page. The
 * category picker's text is the shared state: every step reads drpSelectCategory again to pick the
 * loader, the popup arguments or the delete call. A successful delete ends by reloading through
 * ReloadSelectedCategory.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.Dictionary;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace TheInventoryManager.Views.Dictionary
{
    public partial class DictionaryPage : ContentPage
    {
        /// <summary>
        /// Reloads the visible list by matching the category picker's exact text to a loader. Its
        /// signature fits an event handler, so popups can attach it to isRefresh and the page can
        /// also call it directly. Some loaders serve several categories through a numeric code: SOC
        /// Items uses 1 and SOC Comments uses 2, and GetAllCleaningShedule gets 0, 1, 3 or 4. Text
        /// that matches no branch leaves the list unchanged.
        /// </summary>
        private void ReloadSelectedCategory(object sender, EventArgs e)
        {
            // A picker dismissed with no category chosen has no list to reload.
            if (drpSelectCategory.SelectedItem == null)
                return;
            if (drpSelectCategory.SelectedItem.ToString() == "Colours")
            {
                GetDictionaryColour();
            }
            else if (drpSelectCategory.SelectedItem.ToString() == "Conditions")
            {
                GetDictionaryConditions();
            }
            else if (drpSelectCategory.SelectedItem.ToString() == "SOC Items")
            {
                GetDictionarySocItems(1);
            }
            else if (drpSelectCategory.SelectedItem.ToString() == "SOC Comments")
            {
                GetDictionarySocItems(2);
            }
            else if (drpSelectCategory.SelectedItem.ToString() == "Items")
            {
                // Items needs a selected room, section and type: until all three are chosen there is
                // no list to reload.
                if (drpRooms.SelectedItem != null && drpSection.SelectedItem != null && drpType.SelectedItem != null)
                    GetDictionaryItems(drpRooms.SelectedItem.ToString(), drpSection.SelectedItem.ToString(), drpType.SelectedItem.ToString());
            }
            else if (drpSelectCategory.SelectedItem.ToString() == "Extent of Damage")
            {
                GetExtentOfDamage();
            }
            else if (drpSelectCategory.SelectedItem.ToString() == "Comments")
            {
                GetAllComments();
            }
            else if (drpSelectCategory.SelectedItem.ToString() == "Cleaning Schedule")
            {
                GetAllCleaningShedule(0);
            }
            else if (drpSelectCategory.SelectedItem.ToString() == "Maintenance")
            {
                GetAllCleaningShedule(1);
            }
            else if (drpSelectCategory.SelectedItem.ToString() == "Fitness for Human Habitation")
            {
                GetAllCleaningShedule(3);
            }
            else if (drpSelectCategory.SelectedItem.ToString() == "HHSRS Checklist")
            {
                GetAllCleaningShedule(4);
            }
            else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Items" && drpRooms.SelectedItem != null)
            {
                // For Inspection Items the room picker holds groups, mapped by text to codes 1 to
                // 4. Any other text, or no group chosen yet, leaves the list as it is.
                if (drpRooms.SelectedItem.ToString() == "Interior")
                    GetAllInspItems(1);
                else if (drpRooms.SelectedItem.ToString() == "Exterior")
                    GetAllInspItems(2);
                else if (drpRooms.SelectedItem.ToString() == "Other")
                    GetAllInspItems(3);
                else if (drpRooms.SelectedItem.ToString() == "Legionella Items")
                    GetAllInspItems(4);
            }
            else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Comments" && drpRooms.SelectedItem != null)
            {
                // General is tested in its own if, and the chain below then matches none of its
                // branches, so General loads only code 0.
                if (drpRooms.SelectedItem.ToString() == "General")
                    GetAllInspComments(0);
                if (drpRooms.SelectedItem.ToString() == "Interior")
                    GetAllInspComments(1);
                else if (drpRooms.SelectedItem.ToString() == "Exterior")
                    GetAllInspComments(2);
                else if (drpRooms.SelectedItem.ToString() == "Other")
                    GetAllInspComments(3);
                else if (drpRooms.SelectedItem.ToString() == "Legionella Comments")
                    GetAllInspComments(4);
            }
        }

        /// <summary>
        /// The row's long-press Edit and Delete: the row's entry and the action's CommandParameter.
        /// </summary>
        private void OnContextActionClicked(object sender, EventArgs e)
        {
            // The cast throws if the sender is not a MenuItem. Its BindingContext is the row's
            // entry, and the as cast yields null for any other type.
            var action = (MenuItem)sender;
            OnDictionaryOptionSelected(action.BindingContext as TheInventoryManager.Domain.Local.Dictionary, action.CommandParameter);
        }

        /// <summary>
        /// The option arrives as the menu item's CommandParameter. A non-string, or text other than
        /// Edit or Delete, does nothing.
        /// </summary>
        private void OnDictionaryOptionSelected(TheInventoryManager.Domain.Local.Dictionary dictionary, object se)
        {
            string option = se as string;
            if (option == "Edit")
            {
                string category = drpSelectCategory.SelectedItem.ToString();
                AddDictionaryPopupPage popup;
                // The popup's extra arguments depend on the category. Inspection Items passes the
                // room picker index plus one, and Inspection Comments passes the bare index, so
                // index 0 gives 1 for items and 0 for comments.
                if (category == "SOC Items")
                    popup = new AddDictionaryPopupPage(category, dictionary.Id, "1");
                else if (category == "SOC Comments")
                    popup = new AddDictionaryPopupPage(category, dictionary.Id, "2");
                else if (category == "Items")
                    popup = new AddDictionaryPopupPage(category, dictionary.Id, drpRooms.SelectedItem.ToString(), drpSection.SelectedItem.ToString(), drpType.SelectedItem.ToString());
                else if (category == "Inspection Items")
                    popup = new AddDictionaryPopupPage(category, dictionary.Id, drpRooms.SelectedIndex + 1);
                else if (category == "Inspection Comments")
                    popup = new AddDictionaryPopupPage(category, dictionary.Id, drpRooms.SelectedIndex);
                else
                    popup = new AddDictionaryPopupPage(category, dictionary.Id);

                // The push is not awaited, so the handler below is attached as soon as the call
                // returns.
                PopupNavigation.PushAsync(popup, true);
                // The popup raises isRefresh to have ReloadSelectedCategory reload the list with the
                // current picker values.
                popup.isRefresh += ReloadSelectedCategory;
            }
            else if (option == "Delete")
            {
                string category = drpSelectCategory.SelectedItem.ToString();
                // The title adds the category to the resource title, and the message quotes the
                // entry's DictionaryName, for example: Are you sure you want to delete "Red"
                // Colours?
                DeleteConfirmationPopupPage confirmation = new DeleteConfirmationPopupPage(ResourceMessage.DeleteTitle + category, "Are you sure you want to delete \"" + dictionary.DictionaryName + "\" " + category + "?", null);
                PopupNavigation.PushAsync(confirmation, true);
                // The lambda captures this row's entry, so the delete acts on the entry the menu
                // was opened for. The confirmation's answer is passed through as the sender.
                confirmation.isRefresh += (sen, eve) => OnDeleteConfirmed(dictionary, sen);
            }
        }

        private void OnDeleteConfirmed(TheInventoryManager.Domain.Local.Dictionary dictionary, object sen)
        {
            // Convert.ToBoolean turns a null sender into false, so only a true answer goes on to
            // delete.
            if (!Convert.ToBoolean(sen))
                return;

            // isDeleted stays false when the category text matches no branch, so neither the
            // message nor the reload runs.
            bool isDeleted = false;
            string category = drpSelectCategory.SelectedItem.ToString();
            if (category == "Colours")
                isDeleted = disctionaryService.deleteColor(dictionary.Id);
            else if (category == "Conditions")
                isDeleted = disctionaryService.deleteCondition(dictionary.Id);
            else if (category == "SOC Items" || category == "SOC Comments")
                isDeleted = disctionaryService.deletesocItems(dictionary.Id);
            else if (category == "Items")
                isDeleted = disctionaryService.deleteSectionitems(dictionary.Id);
            else if (category == "Extent of Damage")
                isDeleted = disctionaryService.deleteExtent(dictionary.Id);
            else if (category == "Comments")
                isDeleted = disctionaryService.deleteComment(dictionary.Id);
            else if (category == "Cleaning Schedule" || category == "Maintenance" || category == "Fitness for Human Habitation" || category == "HHSRS Checklist")
                isDeleted = disctionaryService.deleteBasicDict(dictionary.Id);
            else if (category == "Inspection Items")
                isDeleted = disctionaryService.deleteInspItemDisc(dictionary.Id);
            else if (category == "Inspection Comments")
                isDeleted = disctionaryService.deleteInspNoteDisc(dictionary.Id);

            // On success the page shows the resource message with an argument of 2 and then
            // reloads the list with the current picker values. When the delete call returns false
            // the list stays as it was, and no message is shown.
            if (isDeleted)
            {
                Common.DisplaySuccessMessage(ResourceMessage.deleteItem, 2);
                ReloadSelectedCategory(this, EventArgs.Empty);
            }
        }
    }
}
