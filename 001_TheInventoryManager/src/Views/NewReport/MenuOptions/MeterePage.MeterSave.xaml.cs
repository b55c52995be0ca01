/*
 * Edits the meters recorded for one inventory report. Each meter type's data is stored as up to
 * three rows in the "Meter Cupboard" room, keyed by inventoryId and type: "Meter Details"
 * (accessibility text and location), "Meter Readings" (reading and serial number) and "Supplier".
 * Choosing a type in drpSelectedItems runs GetMeterDetails, which clears the form, fills it from
 * those rows and reloads the pick lists. SaveMetere validates input and goes through SaveMeterData
 * to SaveMeterInfo, which inserts or updates one row per section. Two shared lists hold the types:
 * selectedItems holds types on the report, and meterType holds types still offered for adding.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.Confirmation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class MeterePage : ContentPage
    {
        /// <summary>
        /// Loads the meter type currently chosen in drpSelectedItems into the form and shows the
        /// editing controls. It also reloads the accessibility and supplier pick lists and decides
        /// whether the initial report photo button is shown.
        /// </summary>
        public void GetMeterDetails(int inventoryId)
        {
            try
            {
                // Clearing first keeps values from the previously chosen type out of the form when
                // a section has no stored row, and it hides the delete button until a Meter
                // Details row is found.
                ClearControls();
                // Reset so that the photo check below only sees an id read for the current type.
                originalCheckInId = null;
                // Each lookup is keyed by inventory, room "Meter Cupboard", section and the
                // picker's type text, the same keys SaveMeterInfo writes with.
                invdata data = meterService.GetMeterByInvId(inventoryId, "Meter Cupboard", "Meter Details", drpSelectedItems.SelectedItem.ToString());
                if (data != null)
                {
                    // In a Meter Details row, ItemName holds the accessibility text and Notes
                    // holds the location, matching SaveMeterInfo type 0.
                    txtIMA.Text = data.ItemName;
                    txtLocation.Text = data.Notes;
                    originalCheckInId = data.OrigCheckinID;
                    // Delete is offered only when a Meter Details row exists for this type.
                    btnDelete1.IsVisible = true;
                }
                else
                {
                    btnDelete1.IsVisible = false;
                }
                // In a Supplier row, only ItemName carries data, because SaveMeterData always
                // writes empty notes for it.
                invdata dataSupplier = meterService.GetMeterByInvId(inventoryId, "Meter Cupboard", "Supplier", drpSelectedItems.SelectedItem.ToString());
                if (dataSupplier != null)
                {
                    txtSupplier.Text = dataSupplier.ItemName;
                    originalCheckInId = data.OrigCheckinID;
                }

                // In a Meter Readings row, ItemName holds the reading and Notes holds the serial
                // number, matching SaveMeterInfo type 1.
                invdata dataReading = meterService.GetMeterByInvId(inventoryId, "Meter Cupboard", "Meter Readings", drpSelectedItems.SelectedItem.ToString());
                if (dataReading != null)
                {
                    txtReading.Text = dataReading.ItemName;
                    txtSrNo.Text = dataReading.Notes;
                    originalCheckInId = data.OrigCheckinID;
                }

                // Oil, LPG, Heat and Cooling take their accessibility choices from the Electric
                // list, while the supplier list below always uses the chosen type.
                // btnAddMeter_Clicked uses the same mapping.
                if (drpSelectedItems.SelectedItem.ToString() == "Oil" || drpSelectedItems.SelectedItem.ToString() == "LPG" || drpSelectedItems.SelectedItem.ToString() == "Heat" || drpSelectedItems.SelectedItem.ToString() == "Cooling")
                {
                    meterAccessible = meterService.GetItemNameByType("Electric");
                }
                else
                {
                    meterAccessible = meterService.GetItemNameByType(drpSelectedItems.SelectedItem.ToString());
                }

                // The field name is spelled suppierItems, and the supplier popup reads that same
                // field.
                suppierItems = meterService.GetSupplierByType(drpSelectedItems.SelectedItem.ToString());

                // Hides the "no records" panel and enables the type picker and the save and camera
                // buttons for the loaded type.
                slNoRecords.IsVisible = false;
                grdMeterContants.IsVisible = true;
                grdSelectedItems.IsEnabled = true;
                drpSelectedItems.IsEnabled = true;
                btnSave1.IsVisible = true;
                btnCameraGallary1.IsVisible = true;
                btnCamera1.IsVisible = true;
                if (drpSelectedItems.SelectedItem != null)
                {
                    // Loads the photos stored under the Meter Details section for this type.
                    GetPhotosByInvId(inventoryId, "Meter Cupboard", "Meter Details", drpSelectedItems.SelectedItem.ToString());
                }

                // The button appears only for a positive id that IsInitialPhotoAvailabel accepts.
                // The id is stored on the button as text in ClassId.
                if (originalCheckInId != null && (Int32)originalCheckInId > 0 && IsInitialPhotoAvailabel((Int32)originalCheckInId))
                {
                    btnInitialReportPhoto.ClassId = Convert.ToString(originalCheckInId);
                    btnInitialReportPhoto.IsVisible = true;
                }
                else
                {
                    btnInitialReportPhoto.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                // Every handler in this page uses this pattern: it writes the full exception to
                // the log on a new line marked " [Error] " and shows only the message to the user.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Empties all five entry fields and hides delete. GetMeterDetails calls it before filling,
        /// and delete calls it after removing a meter.
        /// </summary>
        public void ClearControls()
        {
            try
            {

                txtIMA.Text = string.Empty;
                txtSupplier.Text = string.Empty;
                txtReading.Text = string.Empty;
                txtSrNo.Text = string.Empty;
                txtLocation.Text = string.Empty;
                btnDelete1.IsVisible = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Adds a meter type. Pending edits are offered for saving first. Exported reports stop
        /// with an info message. Otherwise a popup lists the types still in meterType.
        /// </summary>
        async void btnAddMeter_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The handler expects a StackLayout as sender. Any other sender throws here and is
                // handled by the catch below.
                StackLayout stk = (StackLayout)sender;
                //To Handled the Animation
                await stk.ScaleTo(1.1, 100, Easing.Linear);
                await stk.ScaleTo(1, 100, Easing.Linear);
                // The save offer comes before the isExported check, so a user can save pending
                // edits even though adding is then refused.
                if (CheckForUpdateValue())
                {
                    bool result = await UserDialogs.Instance.ConfirmAsync(ResourceMessage.saveConfirmMessage, ResourceMessage.UnSavedTitle, "Save", "Cancel");
                    if (result)
                    {
                        SaveMetere();
                    }
                }
                if (isExported)
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                    return;
                }

                // With no meterType list, the tap does nothing after the checks above.
                if (meterType != null)
                {
                    var actionSheetMenu = new RoomOptionMenuPopupPage(meterType.ToArray(), ResourceMessage.meterType);
                    PopupNavigation.PushAsync(actionSheetMenu);
                    // The handler is attached after the popup is pushed. It receives the chosen
                    // type as the sender and runs once for each time the popup raises isRefresh.
                    actionSheetMenu.isRefresh += (se, ev) =>
                    {
                        // Every case follows the same steps: add the type to selectedItems, bind a
                        // fresh copy to the picker, select and label it, load the pick lists, and
                        // then load any stored rows through GetMeterDetails, which clears the form
                        // and reloads both lists again.
                        switch (se.ToString())
                        {
                            case "Electric":
                                selectedItems.Add("Electric");
                                // ToList gives the picker a new list instance, so the added type
                                // appears among its items.
                                drpSelectedItems.ItemsSource = selectedItems.ToList();
                                drpSelectedItems.SelectedItem = "Electric";
                                lblSelectedItems.Text = "Electric";
                                grdMeterContants.IsVisible = true;
                                slNoRecords.IsVisible = false;
                                meterAccessible = meterService.GetItemNameByType("Electric");
                                suppierItems = meterService.GetSupplierByType("Electric");
                                ClearControls();
                                GetMeterDetails(inventoryId);
                                // The type list stays locked until this new meter is saved,
                                // deleted or opened for photos, all of which re-enable it.
                                grdSelectedItems.IsEnabled = false;
                                break;
                            case "Gas":
                                selectedItems.Add("Gas");
                                drpSelectedItems.ItemsSource = selectedItems.ToList();
                                drpSelectedItems.SelectedItem = "Gas";
                                lblSelectedItems.Text = "Gas";
                                grdMeterContants.IsVisible = true;
                                slNoRecords.IsVisible = false;
                                meterAccessible = meterService.GetItemNameByType("Gas");
                                suppierItems = meterService.GetSupplierByType("Gas");
                                ClearControls();
                                GetMeterDetails(inventoryId);
                                grdSelectedItems.IsEnabled = false;
                                break;
                            case "Water":
                                selectedItems.Add("Water");
                                drpSelectedItems.ItemsSource = selectedItems.ToList();
                                drpSelectedItems.SelectedItem = "Water";
                                lblSelectedItems.Text = "Water";
                                grdMeterContants.IsVisible = true;
                                slNoRecords.IsVisible = false;
                                meterAccessible = meterService.GetItemNameByType("Water");
                                suppierItems = meterService.GetSupplierByType("Water");
                                ClearControls();
                                GetMeterDetails(inventoryId);
                                grdSelectedItems.IsEnabled = false;
                                break;
                            // Oil uses the Electric accessibility list but its own supplier list,
                            // the same mapping GetMeterDetails uses.
                            case "Oil":
                                selectedItems.Add("Oil");
                                drpSelectedItems.ItemsSource = selectedItems.ToList();
                                drpSelectedItems.SelectedItem = "Oil";
                                lblSelectedItems.Text = "Oil";
                                grdMeterContants.IsVisible = true;
                                slNoRecords.IsVisible = false;
                                meterAccessible = meterService.GetItemNameByType("Electric");
                                suppierItems = meterService.GetSupplierByType("Oil");
                                ClearControls();
                                GetMeterDetails(inventoryId);
                                grdSelectedItems.IsEnabled = false;
                                break;
                            case "LPG":
                                selectedItems.Add("LPG");
                                drpSelectedItems.ItemsSource = selectedItems.ToList();
                                drpSelectedItems.SelectedItem = "LPG";
                                lblSelectedItems.Text = "LPG";
                                grdMeterContants.IsVisible = true;
                                slNoRecords.IsVisible = false;
                                meterAccessible = meterService.GetItemNameByType("Electric");
                                suppierItems = meterService.GetSupplierByType("LPG");
                                ClearControls();
                                GetMeterDetails(inventoryId);
                                grdSelectedItems.IsEnabled = false;
                                break;
                            case "Cooling":
                                selectedItems.Add("Cooling");
                                drpSelectedItems.ItemsSource = selectedItems.ToList();
                                drpSelectedItems.SelectedItem = "Cooling";
                                lblSelectedItems.Text = "Cooling";
                                grdMeterContants.IsVisible = true;
                                slNoRecords.IsVisible = false;
                                meterAccessible = meterService.GetItemNameByType("Electric");
                                suppierItems = meterService.GetSupplierByType("Cooling");
                                ClearControls();
                                GetMeterDetails(inventoryId);
                                grdSelectedItems.IsEnabled = false;
                                break;

                            case "Heat":
                                selectedItems.Add("Heat");
                                drpSelectedItems.ItemsSource = selectedItems.ToList();
                                drpSelectedItems.SelectedItem = "Heat";
                                lblSelectedItems.Text = "Heat";
                                grdMeterContants.IsVisible = true;
                                slNoRecords.IsVisible = false;
                                meterAccessible = meterService.GetItemNameByType("Electric");
                                suppierItems = meterService.GetSupplierByType("Heat");
                                ClearControls();
                                GetMeterDetails(inventoryId);
                                grdSelectedItems.IsEnabled = false;
                                break;
                            // An unrecognised choice, such as a cancel, leaves the selection
                            // unchanged, but the footer below is still hidden.
                            default:
                                break;
                        }
                        // Runs after every popup result, matched or not.
                        grdFooter.IsVisible = false;
                    };
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// SelectedIndex is -1 when the picker has no selection, for example after its item list is
        /// replaced, so nothing is loaded then. Any other change reloads the form, including
        /// changes made by code.
        /// </summary>
        private void drpSelectedItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (drpSelectedItems.SelectedIndex != -1)
                {
                    GetMeterDetails(inventoryId);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// The Completed handlers move focus through the form in this order: accessibility,
        /// supplier, reading, serial number, location. This one moves from reading to serial
        /// number.
        /// </summary>
        void txtReading_Completed(object sender, EventArgs e)
        {
            try
            {
                txtSrNo.Focus();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Moves from serial number to location, the last field in the chain.
        /// </summary>
        void txtSrNo_Completed(object sender, EventArgs e)
        {
            try
            {
                txtLocation.Focus();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Moves from accessibility to supplier, the first step in the chain.
        /// </summary>
        void txtIMA_Completed(object sender, EventArgs e)
        {
            try
            {
                txtSupplier.Focus();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Moves from supplier to reading.
        /// </summary>
        void txtSupplier_Completed(object sender, EventArgs e)
        {
            try
            {
                txtReading.Focus();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Opens the photo page for the current type. For a report that is not exported, the meter
        /// is saved first. The page opens whether or not that save succeeded, and isExported is
        /// passed so the photo page knows the export state.
        /// </summary>
        async void btnPhotos_Clicked(object sender, EventArgs e)
        {
            try
            {
                StackLayout stk = (StackLayout)sender;
                //To Handled the Animation
                await stk.ScaleTo(1.1, 100, Easing.Linear);
                await stk.ScaleTo(1, 100, Easing.Linear);
                // IsNullOrWhiteSpace already covers null and empty text. Whitespace-only input is
                // reset to empty before the error is shown.
                if (string.IsNullOrEmpty(txtIMA.Text) || string.IsNullOrWhiteSpace(txtIMA.Text))
                {
                    txtIMA.Text = string.Empty;
                    Common.DisplayErrorMessage(ResourceMessage.requiredMeterAcc);
                    return;
                }

                if (!isExported && SaveMeterData())
                {
                    // After a successful save, every type on the report is dropped from the add
                    // list. The loop enumerates selectedItems while removing from meterType, a
                    // different collection.
                    foreach (string str in selectedItems)
                    {
                        meterType.Remove(str);
                    }
                    drpSelectedItems.IsEnabled = true;
                    grdSelectedItems.IsEnabled = true;
                    btnDelete1.IsVisible = true;
                }
                // Photos are filed under the Meter Details section of the chosen type, together
                // with the original check-in id read by GetMeterDetails.
                Navigation.PushAsync(new MeterPhotoPage(inventoryId, "Meter Details", drpSelectedItems.SelectedItem.ToString(), isExported, originalCheckInId));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Plays the press animation and then runs the same save path used by the add and back
        /// prompts.
        /// </summary>
        async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                StackLayout stk = (StackLayout)sender;
                //To Handled the Animation
                await stk.ScaleTo(1.1, 100, Easing.Linear);
                await stk.ScaleTo(1, 100, Easing.Linear);
                SaveMetere();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Requires accessibility text, saves all three sections and then refreshes the type lists.
        /// On failure, SaveMeterData has already shown the error, and the form keeps its state.
        /// </summary>
        public void SaveMetere()
        {
            try
            {
                if (string.IsNullOrEmpty(txtIMA.Text) || string.IsNullOrWhiteSpace(txtIMA.Text))
                {
                    txtIMA.Text = string.Empty;
                    Common.DisplayErrorMessage(ResourceMessage.requiredMeterAcc);
                    return;
                }
                if (SaveMeterData())
                {
                    // Kept before the picker is rebound, because rebinding can change
                    // SelectedItem.
                    var meterTypeName = (drpSelectedItems.SelectedItem.ToString());
                    // Shows a success message made of the type name followed by the mtrSaved text,
                    // with 2 as its second argument.
                    Common.DisplaySuccessMessage(meterTypeName + ResourceMessage.mtrSaved, 2);
                    // A saved type is removed from the add list, so the add popup no longer offers
                    // it.
                    if (meterType.Contains(meterTypeName))
                    {
                        meterType.Remove(meterTypeName);
                    }
                    // Rebuilds selectedItems from the types that have stored rows. If there are
                    // none, selectedItems keeps its current list.
                    var data = meterService.GetMeterType(inventoryId, "Meter Cupboard");
                    if (data.Count() > 0)
                    {
                        selectedItems = data;
                        drpSelectedItems.ItemsSource = selectedItems.ToList();
                        // Restores the type that was just saved, because the new item list would
                        // otherwise change the selection.
                        drpSelectedItems.SelectedItem = meterTypeName;
                    }
                    // Unlocks the type list that btnAddMeter_Clicked locked for a new meter.
                    drpSelectedItems.IsEnabled = true;
                    grdSelectedItems.IsEnabled = true;
                    btnDelete1.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Makes sure the "Meter Cupboard" room exists for this inventory, with RoomOrder 0, and
        /// then writes the three section rows. It returns true only when all three writes report
        /// success. An exception is logged, shown and returns false.
        /// </summary>
        public bool SaveMeterData()
        {
            bool flag = false;
            try
            {
                if (!sectionItemService.isExistRoom("Meter Cupboard", inventoryId))
                {
                    invrooms rooms = new invrooms()
                    {
                        InventoryID = inventoryId,
                        RoomName = "Meter Cupboard",
                        RoomLabel = "Meter Cupboard",
                        RoomOrder = 0,
                    };
                    sectionItemService.SaveInvRooms(rooms);
                }

                // Each call is a separate statement, so all three sections are written even when
                // an earlier one fails. Type 0 stores accessibility and location, type 1 stores
                // reading and serial number, and type 2 stores the supplier with empty notes.
                var meterDetails = SaveMeterInfo(drpSelectedItems.SelectedItem.ToString(), txtIMA.Text, txtLocation.Text, 0);
                var readings = SaveMeterInfo(drpSelectedItems.SelectedItem.ToString(), txtReading.Text, txtSrNo.Text, 1);
                var supplier = SaveMeterInfo(drpSelectedItems.SelectedItem.ToString(), txtSupplier.Text, "", 2);
                if (meterDetails && readings && supplier)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return flag;
            }

            return flag;
        }

        /// <summary>
        /// Inserts or updates one section row for a meter type. The type byte chooses the section:
        /// 0 for Meter Details, 1 for Meter Readings, and any other value for Supplier. For
        /// example, 2 gives Supplier. The result is the service's success flag, or false after an
        /// exception.
        /// </summary>
        public bool SaveMeterInfo(string meterTypeName, string itemName, string Notes, byte type)
        {
            bool flag = false;
            try
            {

                string sectionName = type == 0 ? "Meter Details" : (type == 1 ? "Meter Readings" : "Supplier");
                // Finds existing rows with the same inventory, room, section and type, which
                // decides below between insert and update.
                List<invdata> data = meterService.GetMeterInvData(inventoryId, "Meter Cupboard", sectionName, meterTypeName);

                // Surrounding spaces are trimmed. Null or empty values are passed on as they are.
                if (!string.IsNullOrEmpty(itemName))
                {
                    itemName = itemName.Trim();
                }

                if (!string.IsNullOrEmpty(Notes))

                {
                    Notes = Notes.Trim();
                }

                // item_id is this value plus one. For example, 7 gives 8. When the lookup returns
                // null, the sum is null and GetValueOrDefault turns it into 0.
                var itemId = meterService.GetitemIdByInventory(inventoryId);
                var invData = new invdata()
                {
                    InventoryID = inventoryId,
                    RoomName = "Meter Cupboard",
                    RoomLabel = "Meter Cupboard",
                    SectionName = sectionName,
                    TypeName = meterTypeName,
                    ItemName = itemName,
                    Qty = 0,
                    Colour = "",
                    Condition = "",
                    AdditionalComments = "",
                    Notes = Notes,
                    DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB"))),
                    item_id = (itemId + 1).GetValueOrDefault(),
                };
                // With no existing row, the whole record is inserted through the report service.
                if (data.Count() == 0)
                {
                    return reportService.SaveInvData(invData);
                }
                else if (data.Count() > 0)
                {
                    // With one or more existing rows, only the first row is updated by its d_id,
                    // using the trimmed name and notes.
                    invdata com = data.FirstOrDefault();
                    return meterService.UpdateInvData(inventoryId, itemName, "Meter Cupboard", meterTypeName, sectionName, Notes, com.d_id);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
            return flag;

        }

        /// <summary>
        /// Deletes the chosen meter after the user confirms in a popup. The photos are deleted
        /// first, then all three section rows. The form and type lists are rebuilt only when all
        /// three row deletes report success.
        /// </summary>
        async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                StackLayout stk = (StackLayout)sender;
                //To Handled the Animation
                await stk.ScaleTo(1.1, 100, Easing.Linear);
                await stk.ScaleTo(1, 100, Easing.Linear);
                // The name is captured before the popup opens, so the handler deletes the type
                // that was chosen when delete was pressed.
                var meterName = drpSelectedItems.SelectedItem.ToString();
                var confirmPopup = new DeleteConfirmationPopupPage(ResourceMessage.deleteMeter, ResourceMessage.deleteMessage + meterName + " Meter\"?", null);
                PopupNavigation.PushAsync(confirmPopup);
                confirmPopup.isRefresh += (sen, eve) =>
                {
                    // The popup passes the user's answer as the sender, and a true value confirms
                    // the deletion.
                    if (Convert.ToBoolean(sen))
                    {
                        meterService.DeleteMeterPhotoByItemId(inventoryId, meterName, "Meter Cupboard");
                        var metereDetails = meterService.DeteteMeterByInvId(inventoryId, "Meter Cupboard", meterName, "Meter Details");
                        var metereReadings = meterService.DeteteMeterByInvId(inventoryId, "Meter Cupboard", meterName, "Meter Readings");
                        var metereSupplier = meterService.DeteteMeterByInvId(inventoryId, "Meter Cupboard", meterName, "Supplier");
                        if (metereDetails && metereReadings && metereSupplier)
                        {
                            selectedItems.Remove(meterName);
                            slNoRecords.IsVisible = true;
                            grdMeterContants.IsVisible = false;
                            ClearControls();
                            // The add list is rebuilt from the full set of type names for the
                            // Meter Readings section, minus every type that still has stored rows.
                            meterType = meterService.GetSectionTypeName("Meter Readings", "Meter Cupboard");
                            var data = meterService.GetMeterType(inventoryId, "Meter Cupboard");
                            if (data.Count() > 0)
                            {
                                foreach (var item in data)
                                {
                                    meterType.Remove(item);
                                }
                            }
                            // selectedItems becomes the stored types. When some remain, the first
                            // is selected and loaded. When none remain, the save and camera
                            // buttons are hidden, leaving the "no records" panel.
                            selectedItems = data;
                            if (selectedItems.Count() > 0)
                            {
                                drpSelectedItems.ItemsSource = selectedItems.ToList();
                                drpSelectedItems.SelectedIndex = 0;
                                lblSelectedItems.Text = drpSelectedItems.SelectedItem.ToString();
                                GetMeterDetails(inventoryId);
                            }
                            else
                            {
                                btnSave1.IsVisible = false;
                                btnCameraGallary1.IsVisible = false;
                                btnCamera1.IsVisible = false;
                            }
                            // Shows the success message only on the all-deleted path.
                            Common.DisplaySuccessMessage(meterName + ResourceMessage.mtrDelete, 2);
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Offers the supplier choices loaded for the current type and copies the chosen entry into
        /// the supplier field. "Cancel" keeps the current text, and a result that is not a string
        /// is ignored.
        /// </summary>
        async void btnSupplier_Tapped(object sender, EventArgs e)
        {
            try
            {
                //To Handled the Animation
                await btnSupplier.ScaleTo(1.1, 100, Easing.Linear);
                await btnSupplier.ScaleTo(1, 100, Easing.Linear);

                DictionaryMenuListPopupPage actionSheetMenu = new DictionaryMenuListPopupPage(suppierItems.ToArray(), ResourceMessage.supplier, false);
                PopupNavigation.PushAsync(actionSheetMenu);
                actionSheetMenu.isRefresh += (se, ev) =>
                {
                    if (se is string s)
                    {
                        txtSupplier.Text = s == "Cancel" ? txtSupplier.Text : s;
                    }
                };

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Offers the accessibility choices loaded by GetMeterDetails or btnAddMeter_Clicked and
        /// copies the chosen entry into txtIMA. "Cancel" keeps the current text.
        /// </summary>
        async void btnMeterAcc_Tapped(object sender, EventArgs e)
        {
            try
            {
                //To Handled the Animation
                await btnMeterAcc.ScaleTo(1.1, 100, Easing.Linear);
                await btnMeterAcc.ScaleTo(1, 100, Easing.Linear);

                DictionaryMenuListPopupPage actionSheetMenu = new DictionaryMenuListPopupPage(meterAccessible.ToArray(), ResourceMessage.IMAcc, false);
                PopupNavigation.PushAsync(actionSheetMenu);
                actionSheetMenu.isRefresh += (se, ev) =>
                {
                    if (se is string s)
                    {
                        txtIMA.Text = s == "Cancel" ? txtIMA.Text : s;
                    }
                };

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Back button entry point. The unsaved-changes check lives in
        /// CheckUpdatedOnBackNavigation.
        /// </summary>
        async void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                await CheckUpdatedOnBackNavigation();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Leaves the page unless edits are pending. With pending edits, choosing Save saves and
        /// stays on the page, and choosing Cancel discards the edits and pops the page.
        /// </summary>
        public async Task CheckUpdatedOnBackNavigation()
        {
            try
            {
                if (CheckForUpdateValue())
                {
                    bool result = await UserDialogs.Instance.ConfirmAsync(ResourceMessage.saveConfirmMessage, ResourceMessage.UnSavedTitle, "Save", "Cancel");
                    if (result)
                    {
                        SaveMetere();
                    }
                    else
                    {
                        Navigation.PopAsync();
                    }
                }
                else
                {
                    Navigation.PopAsync();
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
