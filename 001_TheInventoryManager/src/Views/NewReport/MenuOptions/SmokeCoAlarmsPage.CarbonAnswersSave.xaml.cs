/*
 * Stores the answers of the alarm report section as rows keyed by inventory, room "Alarms",
 * section and type name, and drives the page that collects them. Each save looks up an existing
 * row by section and type and updates it, or inserts a new row whose item id is one past the value
 * a service returns. The rest of the page handles the tab switch between the smoke and CM alarm
 * sections and the save, back and delete buttons. It also handles dictation into the two notes
 * fields, the photo grid, and a background worker that deletes the checked photos. The fields
 * inventoryId, sectionName and invPhotos are shared state: sectionName chooses which section
 * delete, photo reload and tab actions work on, and invPhotos holds the list that the worker
 * filters for checked photos.
 */
using Acr.UserDialogs;
using CarouselView.FormsPlugin.Abstractions;
using DLToolkit.Forms.Controls;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.Speak;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class SmokeCoAlarmsPage : ContentPage, IDisposable
    {
        #region Public methods

        /// <summary>
        /// Records the CAIWO answer as the "Works" row of the CM Alarm section, either by inserting
        /// a new row or by updating the one already stored.
        /// </summary>
        public void SaveCarbonAlarmsWorkingOdr()
        {
            try
            {
                Item_Id = 0;

                // Item_Id is nullable, so if the service returns null, adding one still gives null
                // and GetValueOrDefault below turns it into 0; a returned 4 becomes item_id 5.
                Item_Id = reportService.GetItemIdByInventory(inventoryId);

                Item_Id = Item_Id + 1;

                // The template row is built before the lookup but is only written in the insert
                // branches; the update branches pass just the answer text. DateTimeAdded uses
                // year-month-day order with a 24-hour clock and six fractional-second digits.
                invdata obj = new invdata
                {
                    d_id = 0,
                    InventoryID = inventoryId,
                    item_id = Item_Id.GetValueOrDefault(),
                    RoomName = "Alarms",
                    RoomLabel = "Alarms",
                    SectionName = "CM Alarm",
                    TypeName = "Works",
                    ItemName = "",
                    DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(System.DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                    Brand = "",
                    Qty = 0,
                    Colour = "",
                    Condition = "",
                    Notes = "",
                    AdditionalComments = ""
                };

                // Matching is exact and case-sensitive against "YES", "No" and "N/A", while the
                // stored text is always "Yes", "No" or "N/A". Any other value, including null,
                // writes nothing.
                if (CAIWO == "YES")
                {
                    var invdata = alarmsService.GetAlarmsByName(inventoryId, "Works", "CM Alarm");

                    // A missing row or one with d_id 0 counts as absent, so a new row is inserted;
                    // otherwise the existing row's id is updated in place, which keeps one "Works"
                    // row per inventory.
                    if (invdata == null || invdata.d_id == 0)
                    {
                        obj.ItemName = "Yes";
                        alarmsService.SaveInvData(obj);
                    }
                    else
                    {
                        alarmsService.UpdateInvData(invdata.d_id, inventoryId, "Yes", "Works", "CM Alarm");
                    }
                }
                else if (CAIWO == "No")
                {
                    var invdata = alarmsService.GetAlarmsByName(inventoryId, "Works", "CM Alarm");
                    if (invdata == null || invdata.d_id == 0)
                    {
                        obj.ItemName = "No";
                        alarmsService.SaveInvData(obj);
                    }
                    else
                    {
                        alarmsService.UpdateInvData(invdata.d_id, inventoryId, "No", "Works", "CM Alarm");
                    }
                }
                else if (CAIWO == "N/A")
                {
                    var invdata = alarmsService.GetAlarmsByName(inventoryId, "Works", "CM Alarm");
                    if (invdata == null || invdata.d_id == 0)
                    {
                        obj.ItemName = "N/A";
                        alarmsService.SaveInvData(obj);
                    }
                    else
                    {
                        alarmsService.UpdateInvData(invdata.d_id, inventoryId, "N/A", "Works", "CM Alarm");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are both appended to the log file and shown to the user; nothing is
                // rethrown, so callers continue as if the save returned normally.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Saves CAP as the "PowerType" row of the CM Alarm section, with the same insert-or-update
        /// rule as the working answer; CAP is stored verbatim.
        /// </summary>
        public void SaveCarbonAlarmsPowered()
        {
            try
            {
                Item_Id = 0;

                Item_Id = reportService.GetItemIdByInventory(inventoryId);

                Item_Id = Item_Id + 1;

                invdata obj = new invdata
                {
                    d_id = 0,
                    InventoryID = inventoryId,
                    item_id = Item_Id.GetValueOrDefault(),
                    RoomName = "Alarms",
                    RoomLabel = "Alarms",
                    SectionName = "CM Alarm",
                    TypeName = "PowerType",
                    ItemName = "",
                    DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(System.DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                    Brand = "",
                    Qty = 0,
                    Colour = "",
                    Condition = "",
                    Notes = "",
                    AdditionalComments = ""
                };

                // A null or empty CAP skips the lookup entirely, so an existing power type is
                // never cleared by this method.
                if (!string.IsNullOrEmpty(CAP))
                {
                    var invdata = alarmsService.GetAlarmsByName(inventoryId, "PowerType", "CM Alarm");

                    if (invdata == null || invdata.d_id == 0)
                    {
                        obj.ItemName = CAP;
                        alarmsService.SaveInvData(obj);
                    }
                    else
                        alarmsService.UpdateInvData(invdata.d_id, inventoryId, CAP, "PowerType", "CM Alarm");
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Saves the CM alarm location notes field as the "Location/Notes" row.
        /// </summary>
        public void SavesCarbonLocationNotes()
        {
            try
            {
                Item_Id = 0;

                Item_Id = reportService.GetItemIdByInventory(inventoryId);

                Item_Id = Item_Id + 1;

                invdata obj = new invdata
                {
                    d_id = 0,
                    InventoryID = inventoryId,
                    item_id = Item_Id.GetValueOrDefault(),
                    RoomName = "Alarms",
                    RoomLabel = "Alarms",
                    SectionName = "CM Alarm",
                    TypeName = "Location/Notes",
                    ItemName = "",
                    DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(System.DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                    Brand = "",
                    Qty = 0,
                    Colour = "",
                    Condition = "",
                    Notes = "",
                    AdditionalComments = ""
                };

                // The lookup runs before the text check, because an existing row must be updated
                // even when the field is now blank.
                var invData = alarmsService.GetAlarmsByName(inventoryId, "Location/Notes", "CM Alarm");

                // A new row is only created for text that is not blank; whitespace-only text
                // inserts nothing.
                if (invData == null || invData.d_id == 0)
                {
                    if (!string.IsNullOrWhiteSpace(txtCMA_LocationNotes.Text))
                    {
                        obj.ItemName = txtCMA_LocationNotes.Text != null ? txtCMA_LocationNotes.Text : string.Empty;
                        alarmsService.SaveInvData(obj);
                    }
                }
                else
                {
                    // An existing row is always updated, so clearing the field stores an empty
                    // string rather than deleting the row.
                    alarmsService.UpdateInvData(invData.d_id, inventoryId, txtCMA_LocationNotes.Text != null ? txtCMA_LocationNotes.Text : string.Empty, "Location/Notes", "CM Alarm");
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// The sender must be a StackLayout, or the cast throws and the error path runs. Each scale
        /// step takes 100 ms, so the pulse takes about 200 ms before AddAlarms runs. The success
        /// message is only reached when AddAlarms does not throw.
        /// </summary>
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnSave = (StackLayout)sender;
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.Linear);

                AddAlarms();

                Common.DisplaySuccessMessage(ResourceMessage.strAlarmAdded, 2);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void TxtLocationNotes_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                // The keyboard is recreated on every focus with sentence capitalisation and
                // suggestions. The bottom padding grows to 200 while this field is being edited.
                txtLocationNotes.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
                scrollContent.Padding = new Thickness(0, 0, 0, 200);
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void TxtLocationNotes_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                // Restores the normal bottom padding of 20 that the Focused handler raised.
                scrollContent.Padding = new Thickness(0, 0, 0, 20);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void TxtCMA_LocationNotes_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                // Same as the smoke notes field, but with a smaller bottom padding of 150 while
                // editing; Unfocused puts it back to 20.
                txtCMA_LocationNotes.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
                scrollContent.Padding = new Thickness(0, 0, 0, 150);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void TxtCMA_LocationNotes_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                scrollContent.Padding = new Thickness(0, 0, 0, 20);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The returned task is not awaited, so this catch only sees exceptions thrown
                // before PopAsync returns its task.
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Appends dictated text to the smoke alarm notes field. Outside iOS it awaits the platform
        /// speech service directly; on iOS it opens a popup and does the appending when that popup
        /// raises isRefresh.
        /// </summary>
        private async void btnSpeechSAlarm_Clicked(object sender, EventArgs e)
        {
            try
            {
                var speechText = string.Empty;

                await btnSpeechSAlarm.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeechSAlarm.ScaleTo(1, 100, Easing.Linear);

                if (Device.RuntimePlatform != Device.iOS)
                {
                    var text = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    speechText = text;

                    // Existing text gets a comma separator, so "Hallway" plus "ceiling" becomes
                    // "Hallway, ceiling"; a blank field is replaced by the dictated text.
                    if (!string.IsNullOrEmpty(txtLocationNotes.Text) && !string.IsNullOrWhiteSpace(txtLocationNotes.Text))
                        txtLocationNotes.Text = txtLocationNotes.Text + ", " + speechText;
                    else
                        txtLocationNotes.Text = speechText;
                }
                else
                {
                    SpeakPopupPage popup = new SpeakPopupPage();
                    // The push is not awaited and the handler is attached after it; the recognised
                    // text arrives as the event's sender, and anything that is not a string
                    // becomes null.
                    PopupNavigation.PushAsync(popup);

                    popup.isRefresh += (object s, EventArgs e1) =>
                    {
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtLocationNotes.Text) && !string.IsNullOrWhiteSpace(txtLocationNotes.Text))
                            txtLocationNotes.Text = txtLocationNotes.Text + ", " + speechText;
                        else
                            txtLocationNotes.Text = speechText;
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
        /// Same dictation flow as the smoke alarm button, but it writes into the CM alarm location
        /// notes field.
        /// </summary>
        private async void btnSpeechCAlarm_Clicked(object sender, EventArgs e)
        {
            try
            {
                var speechText = string.Empty;

                await btnSpeechCAlarm.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeechCAlarm.ScaleTo(1, 100, Easing.Linear);

                if (Device.RuntimePlatform != Device.iOS)
                {
                    var text = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    speechText = text;
                    // The IsNullOrWhiteSpace check already covers the empty case, so any blank
                    // text is replaced and any other text gets ", " before the new words.
                    if (!string.IsNullOrEmpty(txtCMA_LocationNotes.Text) && !string.IsNullOrWhiteSpace(txtCMA_LocationNotes.Text))
                        txtCMA_LocationNotes.Text = txtCMA_LocationNotes.Text + ", " + speechText;
                    else
                        txtCMA_LocationNotes.Text = speechText;
                }
                else
                {
                    SpeakPopupPage popup = new SpeakPopupPage();
                    PopupNavigation.PushAsync(popup);

                    // The handler is added again on each click, but to a new popup each time, so
                    // one dictation appends once.
                    popup.isRefresh += (object s, EventArgs e1) =>
                    {
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtCMA_LocationNotes.Text) && !string.IsNullOrWhiteSpace(txtCMA_LocationNotes.Text))
                            txtCMA_LocationNotes.Text = txtCMA_LocationNotes.Text + ", " + speechText;
                        else
                            txtCMA_LocationNotes.Text = speechText;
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
        /// Deletes every stored row and photo of the current section after the user confirms.
        /// Exported reports are refused before any popup is shown.
        /// </summary>
        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnDelete = (StackLayout)sender;
                await btnDelete.ScaleTo(1.1, 100, Easing.Linear);
                await btnDelete.ScaleTo(1, 100, Easing.Linear);

                if (isExported)
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                    return;
                }

                // The popup reports its result through isRefresh, with the sender converted to a
                // boolean; true means the user confirmed.
                var popup = new DeleteConfirmationPopupPage(ResourceMessage.DeleteTitle + " " + this.sectionName, ResourceMessage.strDeleteAlarm, null);
                PopupNavigation.PushAsync(popup);

                popup.isRefresh += (object sen, EventArgs eve) =>
                {
                    if (Convert.ToBoolean(sen))
                    {
                        // Photos are removed before the section's data rows, and the screen data
                        // and photo grid are only reloaded when the data delete reports success.
                        alarmsService.DeleteInvPhotoByItemId(inventoryId, "Alarms", "Photos", this.sectionName);

                        bool result = alarmsService.DeleteInvDataByInvId(inventoryId, "Alarms", this.sectionName);
                        if (result)
                        {
                            Common.DisplaySuccessMessage(this.sectionName + " " + ResourceMessage.strDeletedAlarm, 2);
                            getInvDataByInvId(inventoryId);
                            GetPhotosByInvId(inventoryId, this.sectionName, "Photos");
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
        /// Switches to the smoke alarm tab: the selected tab is shown white with dark blue text and
        /// the other one blue with white text. sectionName is set first because later delete and
        /// photo reloads read it.
        /// </summary>
        private void stk_SmockAlarm_Tapped(object sender, EventArgs e)
        {
            try
            {
                sectionName = "Smoke Alarm";
                stkCMAlarm.BackgroundColor = Color.FromHex("#0274be");
                lblCMAlarm.TextColor = Color.White;
                grdSmokeAlarm.IsVisible = true;

                stkSmockAlarm.BackgroundColor = Color.White;
                lblSmockAlarm.TextColor = Color.FromHex("#004a97");
                grdCoAlarm.IsVisible = false;

                // AddAlarms runs on every tab switch, before the photo grid is reloaded for the
                // newly selected section.
                AddAlarms();
                GetPhotosByInvId(inventoryId, "Smoke Alarm", "Photos");
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Mirror of the smoke alarm tab handler for the CM alarm section, with the colours and
        /// grid visibility swapped.
        /// </summary>
        private void stk_CMAlalrm_Tapped(object sender, EventArgs e)
        {
            try
            {
                sectionName = "CM Alarm";
                stkSmockAlarm.BackgroundColor = Color.FromHex("#0274be");
                lblSmockAlarm.TextColor = Color.White;
                grdCoAlarm.IsVisible = true;

                stkCMAlarm.BackgroundColor = Color.White;
                lblCMAlarm.TextColor = Color.FromHex("#004a97");
                grdSmokeAlarm.IsVisible = false;

                AddAlarms();
                GetPhotosByInvId(inventoryId, "CM Alarm", "Photos");
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion Private methods

        #region Photos

        /// <summary>
        /// Loads the photos of one section and type and lays them out in a grid. The parameters
        /// shadow the fields of the same names, which is why the field list is written through
        /// this.
        /// </summary>
        public void GetPhotosByInvId(int inventoryId, string sectionName, string typeName)
        {
            try
            {
                var invPhotos = alarmsService.GetPhotoByInvId(inventoryId, sectionName, typeName);
                if (invPhotos != null)
                {
                    // Photos are numbered from 1 in the order the service returns them,
                    // overwriting any earlier indexNo.
                    int index = 1;
                    foreach (var item in invPhotos)
                    {
                        item.indexNo = index++;
                    }
                    this.invPhotos = invPhotos;

                    double rows = 0;

                    double items2perRow = 0;

                    // Columns depend on orientation and device: landscape gives 9 on iOS tablets,
                    // 6 on iOS phones, 8 on other tablets and 5 on other phones; portrait gives 6
                    // on tablets and 3 on phones.
                    if (App.ScreenWidth > App.ScreenHeight)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                items2perRow = 9;
                            }
                            else
                            {
                                items2perRow = 6;
                            }
                        }
                        else
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                items2perRow = 8;
                            }
                            else
                            {
                                items2perRow = 5;
                            }
                        }
                    }
                    else
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            items2perRow = 6;
                        }
                        else
                        {
                            items2perRow = 3;
                        }
                    }
                    // Rows are rounded up, so 7 photos on a portrait phone give 7 / 3 = 2.33,
                    // which makes 3 rows and a height request of 330.
                    rows = Math.Ceiling(Convert.ToDouble(invPhotos.Count) / items2perRow);

                    flvSA_Photos.HeightRequest = rows * 110;
                    flvSA_Photos.FlowItemsSource = invPhotos.ToList();
                }

                // Whether or not there are photos, the delete frame and select-all bar end up
                // hidden. An empty list is kept as the field, so later code can filter it without
                // a null check.
                if (invPhotos != null && invPhotos.Count() > 0)
                {
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
                else
                {
                    this.invPhotos = invPhotos ?? new List<invphoto>();
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                    flvSA_Photos.FlowItemsSource = this.invPhotos;
                    // Reached only when the list is empty or missing, so the height request becomes 0.
                    flvSA_Photos.HeightRequest = this.invPhotos.Count;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // The loading dialog is hidden here in every case, so callers that show it before
                // a reload rely on this method to close it.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Reads the custom-camera setting: only the exact value "1" turns it on, any other value
        /// turns it off, and a missing setting leaves isUseCustomCamera as it was.
        /// </summary>
        public void GetCustomCameraByType()
        {
            try
            {
                var settings = settingsService.GetSettingByName(Settings.UseCustomCamera.ToString());
                if (settings != null)
                {
                    isUseCustomCamera = settings.sValue == "1" ? true : false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Runs on the worker thread and deletes every photo checked in invPhotos one by one.
        /// Progress values 1 and 2 are used as stage codes for the UI handler, not as percentages.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // A pending cancellation marks the run as cancelled and deletes nothing.
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                var selectedPhotos = invPhotos.Where(p => p.IsCheckPhoto).ToList();
                // When nothing is checked, no progress is reported, so the overlay is never shown
                // and the grid is not reloaded.
                if (selectedPhotos.Count() > 0)
                {
                    backgroundWorker.ReportProgress(1);
                    foreach (var item in selectedPhotos)
                    {
                        reportService.DeleteInvPhotoById(inventoryId, item.id);
                    }
                    backgroundWorker.ReportProgress(2);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                // Reporting stage 2 after a failure lets the UI handler remove the overlay and
                // reload the grid, showing whatever photos remain.
                backgroundWorker.ReportProgress(2);
            }
        }

        /// <summary>
        /// Stage 1 disables the page and shows the overlay; stage 2 waits 500 ms and then undoes
        /// all of that. It then requests cancellation and reloads the photos of the current
        /// section.
        /// </summary>
        private async void BackgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            try
            {
                if (e.ProgressPercentage == 1)
                {
                    grdContent.IsVisible = true;
                    Content.IsEnabled = false;
                    loading.IsVisible = true;
                }
                else if (e.ProgressPercentage == 2)
                {
                    await Task.Delay(500);
                    loading.IsVisible = false;
                    backgroundWorker.CancelAsync();
                    Content.IsEnabled = true;
                    grdContent.IsVisible = false;
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                    GetPhotosByInvId(inventoryId, this.sectionName, "Photos");
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Requests cancellation once the run has finished, so the CancellationPending
                // check in DoWork sees it if the worker is started again before that flag is
                // reset.
                backgroundWorker.CancelAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Stamps text onto the image and then saves it under the given section. Reading Result
        /// blocks until the drawing task finishes, and failures are only logged, with no message
        /// shown.
        /// </summary>
        public void ProcessPhoto(byte[] imageBytes, string imagePath, string sectionName, DateTime? takenDate = null)
        {
            try
            {
                var dataStringImage = PhotoProcessing.DrawTextOnImage(imageBytes, imagePath, takenDate);

                SavePhotos(dataStringImage.Result, sectionName);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        /// <summary>
        /// Stores one photo under the section's "Photos" row, creating that row first if it does
        /// not exist. The local Item_Id shadows the field, so the field keeps its value.
        /// </summary>
        public void SavePhotos(byte[] itemPhoto, string sectionName)
        {
            try
            {
                int? Item_Id = 0;

                // The new item id is one past the value this service returns; a null return stays
                // null after the addition and becomes 0 on the inserted row.
                Item_Id = alarmsService.GetItemIdByInvData(inventoryId);

                Item_Id = Item_Id + 1;

                int? alarms_data_id = alarmsService.IsExistAlarmsData(inventoryId, sectionName, "Photos");

                // Any non-zero id means a Photos row already exists and the photo is linked to
                // that value instead. A null result is not equal to 0, so it also takes the else
                // branch and the photo's item_id becomes null.
                if (alarms_data_id == 0)
                {
                    invdata obj = new invdata
                    {
                        AdditionalComments = "",
                        Brand = "",
                        Qty = 0,
                        InventoryID = inventoryId,
                        RoomName = "Alarms",
                        Colour = "",
                        Condition = "",
                        DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(System.DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                        item_id = Item_Id.GetValueOrDefault(),
                        Notes = "",
                        SectionName = sectionName,
                        TypeName = "Photos",
                    };
                    alarmsService.SaveInvDataPhoto(obj);
                }
                else
                {
                    Item_Id = alarms_data_id;
                }

                // In the insert branch the photo uses the same item_id as the row just saved,
                // which is what ties the two together.
                invphoto objk = new invphoto
                {
                    InventoryID = inventoryId,
                    item_id = Item_Id,
                    itemPhoto = itemPhoto
                };
                alarmsService.InsertAlarmPhoto(objk);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion
    }
}
