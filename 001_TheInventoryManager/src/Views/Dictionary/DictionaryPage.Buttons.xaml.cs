/*
 * Drives the dictionary page's cascading selection: a category is picked first, then a room or
 * inspection section, then a section, then a type, and each step narrows what the list shows.
 * Every button opens a SearchReportMenuPopupPage action sheet whose isRefresh event hands back the
 * chosen string. The handler copies that string into a picker (drpSelectCategory, drpRooms,
 * drpSection, drpType) and into the matching label. Later handlers read those pickers'
 * SelectedItem values, so the steps have to run in order; an earlier step that was never chosen
 * leaves a null SelectedItem behind. The fields roomsName, sectionItems and sectionType are shared
 * with the rest of the page and feed the popups. Most failures are written to the file log and
 * shown to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Dictionary
{
    public partial class DictionaryPage : ContentPage, IDisposable
    {
        #region methods

        /// <summary>
        /// Fills sectionType from the dictionary service for a room/section pair and shows or hides
        /// the type frame depending on whether any types came back. It is called from the section
        /// popup once a section has been chosen.
        /// </summary>
        public void BindType(string roomName, string sectionName)
        {
            // A failure here, such as the service throwing, is logged and shown, and the type
            // controls are left as they were.
            try
            {
                // add items on type collections.
                sectionType = new List<TheInventoryManager.Domain.Local.sectionitems>();
                // The branch taken does not change the call: every path passes the same roomName
                // and sectionName to GetTypeBySectionName.
                if (roomName == "All Rooms")
                {
                    sectionType = disctionaryService.GetTypeBySectionName(roomName, sectionName);
                }
                else
                {
                    if (sectionName == "Front of Property" || sectionName == "Rear of Property" || sectionName == "General")
                    {
                        sectionType = disctionaryService.GetTypeBySectionName(roomName, sectionName);
                    }
                    else
                    {
                        sectionType = disctionaryService.GetTypeBySectionName(roomName, sectionName);
                    }
                }

                // Count() > 0 is the rule that decides visibility. For example, three types
                // returned means the frame is shown with three names; zero returned means it is
                // hidden.
                if (sectionType.Count() > 0)
                {
                    frmType.IsVisible = true;
                    lblType.Text = "Select Type";
                    // The picker holds only the type names. btnType_Clicked builds its popup from
                    // sectionType itself, so the two must stay in step.
                    drpType.ItemsSource = sectionType.Select(x => x.TypeName).ToList();
                }
                else
                {
                    // The label is reset in both branches, so a type chosen earlier does not stay
                    // on screen after the section changes.
                    lblType.Text = "Select Type";
                    frmType.IsVisible = false;
                    // Clearing ItemsSource means a type chosen for a previous section cannot still
                    // match in drpType.
                    drpType.ItemsSource = null;
                }
            }
            catch (Exception ex)
            {
                // The full exception text goes to the log, while the user sees only ex.Message.
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion methods

        #region events

        ///Handle back button pressed.
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            // PopAsync is not awaited, so this catch only sees exceptions thrown while the call
            // starts, not failures of the navigation that happen later.
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        //Handle category click.
        private void btnCategory_Clicked(object sender, EventArgs e)
        {
            // The try covers only building and pushing the popup. The isRefresh callback runs
            // later, when the user picks, so exceptions thrown inside it are not caught here.
            try
            {
                // Define a action sheet to be popup with category list.
                string[] list = new string[] { "Items", "Colours", "Conditions", "Extent of Damage", "SOC Items", "SOC Comments", "Comments", "Inspection Items", "Inspection Comments", "Cleaning Schedule", "Maintenance", "Fitness for Human Habitation", "HHSRS Checklist" };

                // Create a new instance of SearchReportMenuPopupPage class to bind list items.
                TheInventoryManager.Views.Popup.ActionSheetMenu.SearchReportMenuPopupPage btnCategory = new TheInventoryManager.Views.Popup.ActionSheetMenu.SearchReportMenuPopupPage(list, TheInventoryManager.Resource.ResourceMessage.selectCategory);

                // Push a popup to view list items.
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(btnCategory, true);

                // Each click creates a new popup instance, and this callback is attached to that
                // instance only. It receives the chosen text as the sender.
                btnCategory.isRefresh += (se, ev) =>
                {
                    // Get selected category name.
                    var selectedCategory = se as string;
                    // "Cancel" and a null sender both mean nothing was chosen, and the page is
                    // left untouched.
                    if (selectedCategory != "Cancel" && selectedCategory != null)
                    {
                        // The choice is written into the hidden category picker. The room, section
                        // and type handlers later read drpSelectCategory.SelectedItem to decide
                        // what to load.
                        drpSelectCategory.SelectedItem = selectedCategory;
                        lblSelectCategory.Text = selectedCategory;
                        // SelectedIndex stays -1 when the text matched no entry in the picker's
                        // items, so an unmatched string skips every branch below.
                        if (drpSelectCategory.SelectedIndex != -1)
                        {
                            // If selected category is "Colours" then get all colour items to flvDictionarys listview.
                            if (drpSelectCategory.SelectedItem.ToString() == "Colours")
                            {
                                // Categories that need no further narrowing load their list at
                                // once. They also hide the room, section and type frames so that
                                // selections from an earlier category cannot be used.
                                GetDictionaryColour();

                                // also set other controls to hide.
                                drpRooms.Title = "Select Room";
                                frmRooms.IsVisible = false;
                                lblRooms.Text = "Select Room";
                                frmSection.IsVisible = false;
                                frmType.IsVisible = false;
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "Conditions")
                            {
                                GetDictionaryConditions();

                                // also set other controls to hide.
                                drpRooms.Title = "Select Room";
                                frmRooms.IsVisible = false;
                                lblRooms.Text = "Select Room";
                                frmSection.IsVisible = false;
                                frmType.IsVisible = false;
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "SOC Items")
                            {
                                // SOC Items and SOC Comments share GetDictionarySocItems and
                                // differ only in the argument, 1 or 2.
                                GetDictionarySocItems(1);

                                // also set other controls to hide.
                                drpRooms.Title = "Select Room";
                                frmRooms.IsVisible = false;
                                lblRooms.Text = "Select Room";
                                frmSection.IsVisible = false;
                                frmType.IsVisible = false;
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "SOC Comments")
                            {
                                GetDictionarySocItems(2);

                                // also set other controls to hide.
                                drpRooms.Title = "Select Room";
                                frmRooms.IsVisible = false;
                                lblRooms.Text = "Select Room";
                                frmSection.IsVisible = false;
                                frmType.IsVisible = false;
                            }
                            // If selected category is "Items" then show drpSelectRooms picker.
                            else if (drpSelectCategory.SelectedItem.ToString() == "Items")
                            {
                                // "Items" is the only category that offers rooms from
                                // BindGetAllRooms. The list is filled later, through the room,
                                // section and type steps.
                                BindGetAllRooms();
                                drpRooms.Title = "Select Room";
                                lblRooms.Text = "Select Room";
                                frmRooms.IsVisible = true;
                                frmSection.IsVisible = false;
                                frmType.IsVisible = false;

                                // Both add buttons are hidden until a full room/section/type path
                                // has been chosen.
                                btnAddDictionary.IsVisible = false;
                                btnAddDictionary1.IsVisible = false;
                            }
                            // If selected category is "Extent of Damage" then get all Extentof damage items to flvDictionarys listview.
                            else if (drpSelectCategory.SelectedItem.ToString() == "Extent of Damage")
                            {
                                GetExtentOfDamage();

                                // also set other controls to hide.
                                drpRooms.Title = "Select Room";
                                frmRooms.IsVisible = false;
                                lblRooms.Text = "Select Room";
                                frmSection.IsVisible = false;
                                frmType.IsVisible = false;
                            }
                            // If selected category is "Comments" then get all Comments items to flvDictionarys listview.
                            else if (drpSelectCategory.SelectedItem.ToString() == "Comments")
                            {
                                GetAllComments();

                                // also set other controls to hide.
                                drpRooms.Title = "Select Room";
                                frmRooms.IsVisible = false;
                                lblRooms.Text = "Select Room";
                                frmSection.IsVisible = false;
                                frmType.IsVisible = false;
                            }
                            // If selected category is "Cleaning Schedule" then get all Cleaning schedule items to flvDictionarys listview.
                            else if (drpSelectCategory.SelectedItem.ToString() == "Cleaning Schedule")
                            {
                                // Cleaning Schedule, Maintenance, Fitness for Human Habitation and
                                // HHSRS Checklist all use GetAllCleaningShedule, with 0, 1, 3 and
                                // 4 respectively.
                                GetAllCleaningShedule(0);

                                // also set other controls to hide.
                                drpRooms.Title = "Select Room";
                                frmRooms.IsVisible = false;
                                lblRooms.Text = "Select Room";
                                frmSection.IsVisible = false;
                                frmType.IsVisible = false;
                            }
                            // If selected category is "Maintenance" then get all Maintenance items to flvDictionarys listview.
                            else if (drpSelectCategory.SelectedItem.ToString() == "Maintenance")
                            {
                                GetAllCleaningShedule(1);

                                // also set other controls to hide.
                                drpRooms.Title = "Select Room";
                                frmRooms.IsVisible = false;
                                lblRooms.Text = "Select Room";
                                frmSection.IsVisible = false;
                                frmType.IsVisible = false;
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "Fitness for Human Habitation")
                            {
                                GetAllCleaningShedule(3);

                                // also set other controls to hide.
                                drpRooms.Title = "Select Room";
                                frmRooms.IsVisible = false;
                                lblRooms.Text = "Select Room";
                                frmSection.IsVisible = false;
                                frmType.IsVisible = false;
                            }
                            // If selected category is "Inspection Items" then get all Inspection Items to flvDictionarys listview.
                            else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Items")
                            {
                                // Inspection Items reuses the room frame and picker to choose a
                                // section. That is why the title and label change to "Select
                                // Section", and why btnRoom_Clicked checks the category before
                                // treating the value as a room.
                                BindInspectionItems();
                                drpRooms.Title = "Select Section";
                                frmRooms.IsVisible = true;
                                lblRooms.Text = "Select Section";
                                frmSection.IsVisible = false;
                                frmType.IsVisible = false;

                                btnAddDictionary.IsVisible = false;
                                btnAddDictionary1.IsVisible = false;
                            }
                            // If selected category is "Inspection Comments" then get all Inspection Comments to flvDictionarys listview.
                            else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Comments")
                            {
                                // Inspection Comments fills the same room picker with
                                // BindInspectionItemsComments, again asking for a section.
                                BindInspectionItemsComments();
                                drpRooms.Title = "Select Section";
                                frmRooms.IsVisible = true;
                                lblRooms.Text = "Select Section";
                                frmSection.IsVisible = false;
                                frmType.IsVisible = false;

                                btnAddDictionary.IsVisible = false;
                                btnAddDictionary1.IsVisible = false;
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "HHSRS Checklist")
                            {
                                GetAllCleaningShedule(4);

                                // also set other controls to hide.
                                drpRooms.Title = "Select Room";
                                frmRooms.IsVisible = false;
                                lblRooms.Text = "Select Room";
                                frmSection.IsVisible = false;
                                frmType.IsVisible = false;
                            }
                            else
                            {
                                // This is the fallback for a category that matches none of the
                                // names above: the list is hidden, the no-records label and both
                                // add buttons are shown, and AnnimationIn is called.
                                flvDictionarys.IsVisible = false;
                                lblNoRecords.IsVisible = true;
                                btnAddDictionary.IsVisible = true;
                                btnAddDictionary1.IsVisible = true;
                                AnnimationIn();

                                // This is the only branch that hides the drpRooms picker itself,
                                // not just its frame.
                                drpRooms.IsVisible = false;
                                frmRooms.IsVisible = false;
                                lblRooms.Text = "Select Room";
                                frmSection.IsVisible = false;
                                frmType.IsVisible = false;
                                drpRooms.Title = "Select Room";
                            }
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// Handle room click.
        private void btnRoom_Clicked(object sender, EventArgs e)
        {
            // The popup lists roomsName. Depending on the current category, these strings are room
            // names or the inspection section names placed in the picker.
            try
            {
                // Create a sheet to display all rooms items from roomNames list.
                TheInventoryManager.Views.Popup.ActionSheetMenu.SearchReportMenuPopupPage btnRoom = new TheInventoryManager.Views.Popup.ActionSheetMenu.SearchReportMenuPopupPage(roomsName.ToArray(), TheInventoryManager.Resource.ResourceMessage.selectRoom);
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(btnRoom, true);
                btnRoom.isRefresh += (se, ev) =>
                {
                    var value = se as string;
                    // As with categories, "Cancel" or a null sender leaves the current selection
                    // alone.
                    if (value != "Cancel" && value != null)
                    {
                        // SelectedItem on drpRooms is what btnSection_Clicked and btnType_Clicked
                        // later pass on to BindType and GetDictionaryItems.
                        drpRooms.SelectedItem = value;
                        lblRooms.Text = value;
                        // The code below reads drpSelectCategory.SelectedItem.ToString() without a
                        // null check, so it relies on a category having been chosen first.
                        if (drpRooms.SelectedIndex != -1)
                        {
                            // Execute only the selected category is item or othe category we need to call the below methods.
                            // As it ask for Room selection.So, we need to execute all sections below this area otherwise

                            if (drpSelectCategory.SelectedItem.ToString() == "Inspection Items")
                            {
                                // Section names map to codes: Interior 1, Exterior 2, Other 3,
                                // Legionella Items 4. Any other value, for example "General",
                                // loads nothing.
                                if (drpRooms.SelectedItem.ToString() == "Interior")
                                {
                                    GetAllInspItems(1);
                                }
                                else if (drpRooms.SelectedItem.ToString() == "Exterior")
                                {
                                    GetAllInspItems(2);
                                }
                                else if (drpRooms.SelectedItem.ToString() == "Other")
                                {
                                    GetAllInspItems(3);
                                }
                                else if (drpRooms.SelectedItem.ToString() == "Legionella Items")
                                {
                                    GetAllInspItems(4);
                                }
                            }
                            else if (drpSelectCategory.SelectedItem.ToString() == "Inspection Comments")
                            {
                                // Inspection comment sections map General 0, Interior 1, Exterior
                                // 2, Other 3 and Legionella Comments 4. Unmatched names load
                                // nothing.
                                if (drpRooms.SelectedItem.ToString() == "General")
                                {
                                    GetAllInspComments(0);
                                }
                                else if (drpRooms.SelectedItem.ToString() == "Interior")
                                {
                                    GetAllInspComments(1);
                                }
                                else if (drpRooms.SelectedItem.ToString() == "Exterior")
                                {
                                    GetAllInspComments(2);
                                }
                                else if (drpRooms.SelectedItem.ToString() == "Other")
                                {
                                    GetAllInspComments(3);
                                }
                                else if (drpRooms.SelectedItem.ToString() == "Legionella Comments")
                                {
                                    GetAllInspComments(4);
                                }
                            }
                            else
                            {
                                // Bind Sections which are included in the respective area of the selected room.
                                // i.e If aelecetd room is kithen it shows "Front of Property", "Back of Property", etc.
                                BindSections(drpRooms.SelectedItem.ToString());
                                // For room-based categories, the add buttons and header stay
                                // hidden until a type narrows the list.
                                btnAddDictionary.IsVisible = false;
                                btnAddDictionary1.IsVisible = false;
                                grdHeader.IsVisible = false;
                            }
                        }
                        // The type frame is hidden on every accepted pick, even when SelectedIndex
                        // was -1, so a type list from the previous room is never offered.
                        frmType.IsVisible = false;
                    }
                };
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this catch shows the message without calling SaveLog.
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        ///Handle btnSection or section picker selected.
        private void btnSection_Clicked(object sender, EventArgs e)
        {
            // The popup lists the SectionName of each entry in sectionItems, which is expected to
            // have been filled for the current room before this button is used.
            try
            {
                // Create an action sheet to display section items in a popup page.
                TheInventoryManager.Views.Popup.ActionSheetMenu.SearchReportMenuPopupPage btnSelection = new TheInventoryManager.Views.Popup.ActionSheetMenu.SearchReportMenuPopupPage(sectionItems.Select(x => x.SectionName).ToArray(), TheInventoryManager.Resource.ResourceMessage.selectOption);

                // Push a action shee/popup with all section names .
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(btnSelection, true);
                btnSelection.isRefresh += (se, ev) =>
                {
                    var selectedSection = se as string;
                    // "Cancel" or null exits without changing the section.
                    if (selectedSection != "Cancel" && selectedSection != null)
                    {
                        drpSection.SelectedItem = selectedSection;
                        lblSection.Text = selectedSection;
                        // BindType receives the room from drpRooms and the section just stored in
                        // drpSection. It rebuilds sectionType, which the type popup then lists.
                        if (drpSection.SelectedIndex != -1)
                        {
                            // Bind the types of the selected section to the type picker.
                            BindType(drpRooms.SelectedItem.ToString(), drpSection.SelectedItem.ToString());
                        }
                        // assign not visible in below control to avoid conflict on each selection.
                        flvDictionarys.IsVisible = false;
                        // Hiding the list and header on each new section stops the previous
                        // section's results from showing while a new type is chosen.
                        grdHeader.IsVisible = false;
                    }
                };
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        ///Handle btnType or type picker selected.
        private void btnType_Clicked(object sender, EventArgs e)
        {
            // The popup is built from sectionType, so it reflects the last BindType call. If
            // BindType has not run since the page set that field, the list may be stale or empty.
            try
            {
                // Create an action sheet to display type items in a popup page.
                TheInventoryManager.Views.Popup.ActionSheetMenu.SearchReportMenuPopupPage btnSelection = new TheInventoryManager.Views.Popup.ActionSheetMenu.SearchReportMenuPopupPage(sectionType.Select(x => x.TypeName).ToArray(), TheInventoryManager.Resource.ResourceMessage.selectType);

                // Push a action shee/popup with all type names .
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(btnSelection, true);
                btnSelection.isRefresh += (se, ev) =>
                {
                    var selectedType = se as string;
                    // "Cancel" or null leaves the current type and list unchanged.
                    if (selectedType != "Cancel" && selectedType != null)
                    {
                        drpType.SelectedItem = selectedType;
                        lblType.Text = selectedType;
                        // Only a type that matched an entry in drpType loads items. Room, section
                        // and type are all read from their pickers, so each must still hold a
                        // selected value.
                        if (drpType.SelectedIndex != -1)
                        {
                            // Get each item on flvDictionarys listview according to selected room name, section name and type name.
                            GetDictionaryItems(drpRooms.SelectedItem.ToString(), drpSection.SelectedItem.ToString(), drpType.SelectedItem.ToString());
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion events

        #region HandleMemoryLeaks

        /// <summary>
        /// Dispose releases no fields or event subscriptions. It only requests a garbage
        /// collection.
        /// </summary>
        public void Dispose()
        {
            // GC.MaxGeneration with Forced mode collects every generation at once, so each Dispose
            // call costs a full collection.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        #endregion HandleMemoryLeaks
    }
}
