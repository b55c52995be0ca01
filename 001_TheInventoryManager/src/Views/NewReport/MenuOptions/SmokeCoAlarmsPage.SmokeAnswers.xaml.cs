/*
 * Handles the smoke and carbon monoxide alarm questions of an inventory report. The yes/no and
 * power answers are shown as image radio buttons, and each tap stores the chosen answer in a
 * string field on the page (SAPOEF, SAIWO, SAP, CMAP, CAIWO, CAP). The Save methods then turn
 * those fields into "Alarms" rows through alarmsService. Each Save method looks up the row by
 * inventory, TypeName and SectionName, updates it when found, and otherwise inserts a new invdata
 * with a fresh item id. Both photo buttons run all the saves before opening the photo page, unless
 * the report is exported, and reload the inventory data when that page raises its refresh event.
 */
using Rg.Plugins.Popup.Extensions;
using SignaturePad.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class SmokeCoAlarmsPage
     : ContentPage, IDisposable
    {
        /// <summary>
        /// Restores the carbon monoxide power answer from a loaded row: "Battery" and "Battery
        /// operated" both map to CAP "Battery", and "Mains" and "N/A" map to themselves. A matching
        /// value only checks its own image and leaves the other two as they were, so this assumes
        /// the images start unchecked. Any other ItemName, such as an empty string, clears CAP and
        /// unchecks all three.
        /// </summary>
        public void FillCmSAP(invdata invData)
        {
            try
            {
                // Equals is called on ItemName, so a null ItemName throws here and the catch below
                // reports it.
                if (invData.ItemName.Equals("Battery") || invData.ItemName.Equals("Battery operated"))
                {
                    radio6BO.Source = radioCheck;
                    CAP = "Battery";
                }
                else if (invData.ItemName.Equals("Mains"))
                {
                    radio6Mains.Source = radioCheck;
                    CAP = "Mains";
                }
                else if (invData.ItemName.Equals("N/A"))
                {
                    radio6NA.Source = radioCheck;
                    CAP = "N/A";
                }
                else
                {
                    // Clearing CAP as well as the images keeps the field in step with the screen,
                    // so a later save has no stale power type to write.
                    CAP = string.Empty;
                    radio6BO.Source = radioUnCheck;
                    radio6Mains.Source = radioUnCheck;
                    radio6NA.Source = radioUnCheck;
                }
            }
            catch (Exception ex)
            {
                // Every handler in this page both writes the full exception to the log file and
                // shows only its message to the user.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Copies a stored carbon monoxide location/notes value into its text box. Unlike most
        /// handlers here, a failure is only shown to the user and not written to the log.
        /// </summary>
        public void FillCmALocNotes(invdata invData)
        {
            try
            {
                txtCMA_LocationNotes.Text = invData.ItemName;
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Opens the smoke alarm photo page. If the report is not exported, it first persists every
        /// answer on this page so nothing typed or tapped is lost when the user navigates away.
        /// </summary>
        void btnPhotos_Clicked(object sender, EventArgs e)
        {
            try
            {
                SmockAlarmPhotoPage smokePage = new SmockAlarmPhotoPage(inventoryId, "Smoke Alarm", "Photos", isExported);
                // An exported report skips both the save step and hiding the delete buttons; it
                // only navigates and subscribes to the refresh event.
                if (!isExported)
                {
                    // Both delete buttons are hidden before the save sequence starts.
                    btnDelete.IsVisible = false;
                    btnDelete1.IsVisible = false;
                    // Each save has its own try/catch, so if one of them fails, the error is
                    // reported and the remaining saves still run. The order is smoke alarm first
                    // (exists, works, power, notes), then the same four for the carbon monoxide
                    // alarm.
                    SaveEveryFloor();
                    saveWorkingOdr();
                    SaveAlarmsPowered();
                    SavesSmokeLocationNotes();

                    SaveCarbonAlarmsEveryFloor();
                    SaveCarbonAlarmsWorkingOdr();
                    SaveCarbonAlarmsPowered();
                    SavesCarbonLocationNotes();


                    // PushAsync is not awaited, so the handler is attached right after navigation
                    // starts. Each click creates a new photo page, so each page gets exactly one
                    // handler, and that handler reloads this page's data for inventoryId.
                    Navigation.PushAsync(smokePage);
                    smokePage.isRefreshEvent += (se, ev) =>
                    {
                        getInvDataByInvId(inventoryId);
                    };
                }
                else
                {
                    Navigation.PushAsync(smokePage);
                    smokePage.isRefreshEvent += (se, ev) =>
                    {
                        getInvDataByInvId(inventoryId);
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
        /// Same flow as btnPhotos_Clicked, but the photo page is opened for the "CM Alarm" section
        /// instead of "Smoke Alarm". The saves still cover both alarm types.
        /// </summary>
        void btnCMA_Photos_Clicked(object sender, EventArgs e)
        {
            try
            {
                SmockAlarmPhotoPage smokePage = new SmockAlarmPhotoPage(inventoryId, "CM Alarm", "Photos", isExported);
                if (!isExported)
                {
                    btnDelete.IsVisible = false;
                    btnDelete1.IsVisible = false;
                    SaveEveryFloor();
                    saveWorkingOdr();
                    SaveAlarmsPowered();
                    SavesSmokeLocationNotes();

                    SaveCarbonAlarmsEveryFloor();
                    SaveCarbonAlarmsWorkingOdr();
                    SaveCarbonAlarmsPowered();
                    SavesCarbonLocationNotes();

                    Navigation.PushAsync(smokePage);
                    smokePage.isRefreshEvent += (se, ev) =>
                    {
                        getInvDataByInvId(inventoryId);
                    };
                }
                else
                {
                    Navigation.PushAsync(smokePage);
                    smokePage.isRefreshEvent += (se, ev) =>
                    {
                        getInvDataByInvId(inventoryId);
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
        /// "Yes" for the smoke alarm question stored in SAPOEF. Tapping it again keeps it checked,
        /// so the pair cannot be cleared to no answer once chosen.
        /// </summary>
        void img1Radio1_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The check state is not kept in a separate field. It is read back from the image:
                // ImageSource.ToString() on a file source has a "File: " prefix, which is removed
                // before comparing with the file name.
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";

                // Both branches end with SAPOEF "TRUE". The else branch also unchecks the "No"
                // image, which keeps the pair mutually exclusive.
                if (img1Radio1.Source.ToString().Replace("File: ", "") == Check)
                {
                    img1Radio1.Source = Check;
                    SAPOEF = "TRUE";
                }
                else
                {
                    img1Radio1.Source = Check;
                    img1Radio2.Source = UnCheck;
                    SAPOEF = "TRUE";
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// "No" counterpart of img1Radio1_Tapped. SAPOEF becomes "FALSE", which SaveEveryFloor
        /// writes as "No".
        /// </summary>
        void img1Radio2_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";

                // When "No" is already checked, only the "Yes" image is reset. Otherwise "No" is
                // checked as well.
                if (img1Radio2.Source.ToString().Replace("File: ", "") == Check)
                {
                    img1Radio1.Source = UnCheck;
                    SAPOEF = "FALSE";
                }
                else
                {
                    img1Radio1.Source = UnCheck;
                    img1Radio2.Source = Check;
                    SAPOEF = "FALSE";


                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Smoke alarm "works" answer: sets SAIWO to "TRUE" and unchecks radio2No. saveWorkingOdr
        /// later maps this to "Yes".
        /// </summary>
        void radio2YES_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";

                if (radio2YES.Source.ToString().Replace("File: ", "") == Check)
                {
                    radio2YES.Source = Check;
                    SAIWO = "TRUE";
                }
                else
                {
                    radio2YES.Source = Check;
                    radio2No.Source = UnCheck;
                    SAIWO = "TRUE";
                }
            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Sets SAIWO to "FALSE". Like the other yes/no pairs, tapping the checked option keeps it
        /// checked.
        /// </summary>
        void radio2No_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";

                if (radio2No.Source.ToString().Replace("File: ", "") == Check)
                {
                    radio2YES.Source = UnCheck;
                    SAIWO = "FALSE";
                }
                else
                {

                    radio2YES.Source = UnCheck;
                    radio2No.Source = Check;
                    SAIWO = "FALSE";

                }
            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Smoke alarm power type, a group of three. Yes means "Battery", No means "Mains" and NA
        /// means "N/A", all stored in SAP for SaveAlarmsPowered.
        /// </summary>
        void radio3YES_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";



                if (radio3YES.Source.ToString().Replace("File: ", "") == Check)
                {
                    radio3YES.Source = Check;
                    SAP = "Battery";
                }
                else
                {
                    radio3YES.Source = Check;
                    radio3No.Source = UnCheck;
                    radio3NA.Source = UnCheck;
                    SAP = "Battery";
                }
            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Selects "Mains" for SAP and unchecks the Battery and N/A images.
        /// </summary>
        void radio3No_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";

                if (radio3No.Source.ToString().Replace("File: ", "") == Check)
                {
                    radio3YES.Source = UnCheck;
                    SAP = "Mains";
                }
                else
                {
                    radio3YES.Source = UnCheck;
                    radio3NA.Source = UnCheck;
                    radio3No.Source = Check;
                    SAP = "Mains";
                }

            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Unlike the Battery and Mains options, N/A acts as a toggle. Tapping it when it is
        /// already checked unchecks it and empties SAP.
        /// </summary>
        void radio3NA_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";

                // With SAP emptied here, SaveAlarmsPowered skips the write because of its
                // IsNullOrEmpty check. Any stored power type row is left as it was rather than
                // cleared.
                if (radio3NA.Source.ToString().Replace("File: ", "") == Check)
                {
                    radio3NA.Source = UnCheck;
                    SAP = string.Empty;
                }
                else
                {
                    radio3YES.Source = UnCheck;
                    radio3No.Source = UnCheck;
                    radio3NA.Source = Check;
                    SAP = "N/A";
                }

            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Carbon monoxide "exists" group. CMAP takes "YES", "No" or "N/A", and these exact
        /// spellings are what SaveCarbonAlarmsEveryFloor compares against.
        /// </summary>
        void radio4YES_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";
                var source = radio4YES.Source.ToString().Replace("File: ", "");
                // CMAP is set before the image check, so it is updated on every tap whatever the
                // current image state.
                CMAP = "YES";


                if (source == Check)
                {

                    radio4YES.Source = Check;

                }
                else
                {
                    radio4YES.Source = Check;
                    radio4No.Source = UnCheck;
                    radio4NA.Source = UnCheck;

                }
            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Sets CMAP to "No" and leaves only the No image checked.
        /// </summary>
        void radio4No_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";
                var source = radio4No.Source.ToString().Replace("File: ", "");
                // The already-checked branch resets the other two images and does not touch its
                // own.
                CMAP = "No";


                if (source == Check)
                {
                    radio4YES.Source = UnCheck;
                    radio4NA.Source = UnCheck;

                }
                else
                {
                    radio4YES.Source = UnCheck;
                    radio4NA.Source = UnCheck;
                    radio4No.Source = Check;

                }
            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Sets CMAP to "N/A". Unlike radio3NA and radio6NA, tapping it again does not clear the
        /// answer.
        /// </summary>
        void radio4NA_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";
                var source = radio4NA.Source.ToString().Replace("File: ", "");
                CMAP = "N/A";

                if (source == Check)
                {
                    radio4YES.Source = UnCheck;
                    radio4No.Source = UnCheck;
                }
                else
                {
                    radio4YES.Source = UnCheck;
                    radio4No.Source = UnCheck;
                    radio4NA.Source = Check;



                }

            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Carbon monoxide "works" group, stored in CAIWO as "YES", "No" or "N/A" with the same
        /// casing as CMAP.
        /// </summary>
        void radio5YES_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";
                var source = radio5YES.Source.ToString().Replace("File: ", "");
                // CAIWO is assigned before the images are updated, so the value changes even if
                // the already-checked branch runs.
                CAIWO = "YES";


                if (source == Check)
                {
                    radio5YES.Source = Check;


                }
                else
                {
                    radio5YES.Source = Check;
                    radio5No.Source = UnCheck;
                    radio5NA.Source = UnCheck;

                }
            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Sets CAIWO to "No" and unchecks YES and NA.
        /// </summary>
        void radio5No_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";
                var source = radio5No.Source.ToString().Replace("File: ", "");
                CAIWO = "No";


                if (source == Check)
                {
                    radio5YES.Source = UnCheck;
                    radio5NA.Source = UnCheck;


                }
                else
                {
                    radio5YES.Source = UnCheck;
                    radio5NA.Source = UnCheck;
                    radio5No.Source = Check;

                }
            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Sets CAIWO to "N/A". Tapping it again keeps it selected.
        /// </summary>
        void radio5NA_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";
                var source = radio5NA.Source.ToString().Replace("File: ", "");
                CAIWO = "N/A";

                if (source == Check)
                {
                    radio5YES.Source = UnCheck;
                    radio5No.Source = UnCheck;

                }
                else
                {
                    radio5YES.Source = UnCheck;
                    radio5No.Source = UnCheck;
                    radio5NA.Source = Check;

                }

            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Carbon monoxide power type, Battery option. The strings written to CAP ("Battery",
        /// "Mains", "N/A") are the same ones FillCmSAP reads back.
        /// </summary>
        void radio6BO_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";

                if (radio6BO.Source.ToString().Replace("File: ", "") == Check)
                {
                    radio6BO.Source = Check;
                    CAP = "Battery";
                }
                else
                {
                    radio6BO.Source = Check;
                    radio6NA.Source = UnCheck;
                    radio6Mains.Source = UnCheck;
                    CAP = "Battery";



                }
            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Selects "Mains" for CAP. When it was already checked, only the Battery image is reset.
        /// </summary>
        void radio6Mains_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";

                if (radio6Mains.Source.ToString().Replace("File: ", "") == Check)
                {
                    radio6BO.Source = UnCheck;
                    CAP = "Mains";

                }
                else
                {
                    radio6BO.Source = UnCheck;
                    radio6NA.Source = UnCheck;
                    radio6Mains.Source = Check;
                    CAP = "Mains";

                }
            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// N/A works as a toggle, as radio3NA does: a second tap unchecks it and empties CAP.
        /// </summary>
        void radio6NA_Tapped(object sender, EventArgs e)
        {
            try
            {
                String Check = "icon_Radio_Check.png";
                String UnCheck = "icon_Radio_UnCheck.png";

                // After this branch no option in the group is checked and CAP is empty, which
                // matches the state FillCmSAP produces for an unknown value.
                if (radio6NA.Source.ToString().Replace("File: ", "") == Check)
                {
                    radio6NA.Source = UnCheck;
                    CAP = string.Empty;
                }
                else
                {
                    radio6BO.Source = UnCheck;
                    radio6Mains.Source = UnCheck;
                    radio6NA.Source = Check;
                    CAP = "N/A";


                }

            }
            catch (Exception ex)
            {

                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Writes the smoke alarm "Exists" answer. SAPOEF "TRUE" becomes "Yes" and "FALSE" becomes
        /// "No". Any other value, including null before the user taps, writes nothing.
        /// </summary>
        public void SaveEveryFloor()
        {
            try
            {
                // The next item id is the value from GetItemIdByInventory plus one; for example,
                // 41 gives 42. Item_Id is nullable, so a null result stays null after the addition
                // and GetValueOrDefault turns it into 0. The id is fetched again in each save
                // rather than reused, and it is only used when a new row is inserted.
                Item_Id = 0;
                Item_Id = reportService.GetItemIdByInventory(inventoryId);
                Item_Id = Item_Id + 1;


                // The template row is built before knowing whether it will be saved. ItemName is
                // filled in only on the insert path. The timestamp format gives a sortable local
                // time with six fractional digits; converting with the en-GB culture does not
                // change the DateTime value.
                var invData = new invdata
                {
                    d_id = 0,
                    InventoryID = inventoryId,
                    item_id = Item_Id.GetValueOrDefault(),
                    RoomName = "Alarms",
                    RoomLabel = "Alarms",
                    SectionName = "Smoke Alarm",
                    TypeName = "Exists",
                    ItemName = "",
                    DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB"))),
                    Brand = "",
                    Qty = 0,
                    Colour = "",
                    Condition = "",
                    Notes = "",
                    AdditionalComments = ""
                };


                // The lookup keys on inventory, TypeName and SectionName. A null result or a d_id
                // of 0 both mean no row exists yet, which gives one row per question instead of a
                // new row on every save.
                if (SAPOEF == "TRUE")
                {
                    var alarmByName = alarmsService.GetAlarmsByName(inventoryId, "Exists", "Smoke Alarm");
                    if (alarmByName == null || alarmByName.d_id == 0)
                    {
                        invData.ItemName = "Yes";
                        alarmsService.SaveInvData(invData);
                    }
                    else
                    {
                        // The update passes only the id, inventory, new value and keys, so the
                        // existing row's item id and timestamp are not rebuilt from the template.
                        alarmsService.UpdateInvData(alarmByName.d_id, inventoryId, "Yes", "Exists", "Smoke Alarm");
                    }

                }
                else if (SAPOEF == "FALSE")
                {
                    // Same lookup as the TRUE branch, repeated here so the insert-or-update choice
                    // is made on the current stored state.
                    var alarmByName = alarmsService.GetAlarmsByName(inventoryId, "Exists", "Smoke Alarm");
                    if (alarmByName == null || alarmByName.d_id == 0)
                    {
                        invData.ItemName = "No";
                        alarmsService.SaveInvData(invData);
                    }
                    else
                    {
                        alarmsService.UpdateInvData(alarmByName.d_id, inventoryId, "No", "Exists", "Smoke Alarm");
                    }

                }


            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Writes the smoke alarm "Works" answer from SAIWO, using the same TRUE→"Yes" and
        /// FALSE→"No" mapping and insert-or-update flow as SaveEveryFloor.
        /// </summary>
        public void saveWorkingOdr()
        {
            try
            {
                Item_Id = 0;
                Item_Id = reportService.GetItemIdByInventory(inventoryId);
                Item_Id = Item_Id + 1;


                var invData = new invdata
                {
                    d_id = 0,
                    InventoryID = inventoryId,
                    item_id = Item_Id.GetValueOrDefault(),
                    RoomName = "Alarms",
                    RoomLabel = "Alarms",
                    SectionName = "Smoke Alarm",
                    TypeName = "Works",
                    ItemName = "",
                    DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB"))),
                    Brand = "",
                    Qty = 0,
                    Colour = "",
                    Condition = "",
                    Notes = "",
                    AdditionalComments = ""
                };


                // When neither "TRUE" nor "FALSE" is set, no row is created or changed.
                if (SAIWO == "TRUE")
                {
                    var alarmByName = alarmsService.GetAlarmsByName(inventoryId, "Works", "Smoke Alarm");
                    if (alarmByName == null || alarmByName.d_id == 0)
                    {
                        invData.ItemName = "Yes";
                        alarmsService.SaveInvData(invData);
                    }
                    else
                    {
                        alarmsService.UpdateInvData(alarmByName.d_id, inventoryId, "Yes", "Works", "Smoke Alarm");
                    }

                }
                else if (SAIWO == "FALSE")
                {
                    var alarmByName = alarmsService.GetAlarmsByName(inventoryId, "Works", "Smoke Alarm");
                    if (alarmByName == null || alarmByName.d_id == 0)
                    {
                        invData.ItemName = "No";
                        alarmsService.SaveInvData(invData);
                    }
                    else
                    {
                        alarmsService.UpdateInvData(alarmByName.d_id, inventoryId, "No", "Works", "Smoke Alarm");
                    }

                }


            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Writes the smoke alarm "PowerType" from SAP. Here the field's value is stored as it is
        /// ("Battery", "Mains" or "N/A"), with no mapping.
        /// </summary>
        public void SaveAlarmsPowered()
        {
            try
            {
                Item_Id = 0;
                Item_Id = reportService.GetItemIdByInventory(inventoryId);
                Item_Id = Item_Id + 1;


                var invData = new invdata
                {
                    d_id = 0,
                    InventoryID = inventoryId,
                    item_id = Item_Id.GetValueOrDefault(),
                    RoomName = "Alarms",
                    RoomLabel = "Alarms",
                    SectionName = "Smoke Alarm",
                    TypeName = "PowerType",
                    ItemName = "",
                    DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB"))),
                    Brand = "",
                    Qty = 0,
                    Colour = "",
                    Condition = "",
                    Notes = "",
                    AdditionalComments = ""
                };

                // An empty SAP, either never chosen or cleared by a second tap on N/A, skips both
                // insert and update, so an existing power type row stays as it was.
                if (!string.IsNullOrEmpty(SAP))
                {
                    var alarmByName = alarmsService.GetAlarmsByName(inventoryId, "PowerType", "Smoke Alarm");
                    if (alarmByName == null || alarmByName.d_id == 0)
                    {
                        invData.ItemName = SAP;
                        alarmsService.SaveInvData(invData);
                    }
                    else
                    {
                        // An existing row is overwritten with the current SAP, so changing Mains
                        // to Battery updates that same row.
                        alarmsService.UpdateInvData(alarmByName.d_id, inventoryId, SAP, "PowerType", "Smoke Alarm");
                    }

                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Writes the smoke alarm "Location/Notes" row from txtLocationNotes. Inserts and updates
        /// follow different rules for blank text.
        /// </summary>
        public void SavesSmokeLocationNotes()
        {
            try
            {
                Item_Id = 0;
                Item_Id = reportService.GetItemIdByInventory(inventoryId);
                Item_Id = Item_Id + 1;

                var invData = new invdata
                {
                    d_id = 0,
                    InventoryID = inventoryId,
                    item_id = Item_Id.GetValueOrDefault(),
                    RoomName = "Alarms",
                    RoomLabel = "Alarms",
                    SectionName = "Smoke Alarm",
                    TypeName = "Location/Notes",
                    ItemName = "",
                    DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB"))),
                    Brand = "",
                    Qty = 0,
                    Colour = "",
                    Condition = "",
                    Notes = "",
                    AdditionalComments = ""
                };

                // This method does the lookup first, while the Yes/No saves above do it inside
                // each answer branch, because the notes row is always considered.
                var alarmByName = alarmsService.GetAlarmsByName(inventoryId, "Location/Notes", "Smoke Alarm");
                if (alarmByName == null || alarmByName.d_id == 0)
                {
                    // A new row is inserted only when the text has visible characters. Blank or
                    // whitespace-only notes never create a row.
                    if (!string.IsNullOrWhiteSpace(txtLocationNotes.Text))
                    {
                        invData.ItemName = txtLocationNotes.Text != null ? txtLocationNotes.Text : string.Empty;
                        alarmsService.SaveInvData(invData);
                    }
                }
                else
                {
                    // An existing row is always updated, even with empty text, so clearing the box
                    // clears the stored notes. A null Text is written as an empty string.
                    alarmsService.UpdateInvData(alarmByName.d_id, inventoryId, txtLocationNotes.Text != null ? txtLocationNotes.Text : string.Empty, "Location/Notes", "Smoke Alarm");
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Writes the carbon monoxide "Exists" answer from CMAP. "YES" is stored as "Yes", while
        /// "No" and "N/A" are stored as they are. Any other value, including null, writes nothing.
        /// </summary>
        public void SaveCarbonAlarmsEveryFloor()
        {
            try
            {
                Item_Id = 0;
                Item_Id = reportService.GetItemIdByInventory(inventoryId);
                Item_Id = Item_Id + 1;


                var invData = new invdata
                {
                    d_id = 0,
                    InventoryID = inventoryId,
                    item_id = Item_Id.GetValueOrDefault(),
                    RoomName = "Alarms",
                    RoomLabel = "Alarms",
                    SectionName = "CM Alarm",
                    TypeName = "Exists",
                    ItemName = "",
                    DateTimeAdded = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new CultureInfo("en-GB"))),
                    Brand = "",
                    Qty = 0,
                    Colour = "",
                    Condition = "",
                    Notes = "",
                    AdditionalComments = ""
                };


                // The comparisons are case-sensitive and match the exact strings set by the radio4
                // handlers, so "YES" here must stay in step with radio4YES_Tapped.
                if (CMAP == "YES")
                {
                    var alarmByName = alarmsService.GetAlarmsByName(inventoryId, "Exists", "CM Alarm");
                    if (alarmByName == null || alarmByName.d_id == 0)
                    {
                        invData.ItemName = "Yes";
                        alarmsService.SaveInvData(invData);
                    }
                    else
                    {
                        alarmsService.UpdateInvData(alarmByName.d_id, inventoryId, "Yes", "Exists", "CM Alarm");
                    }

                }
                else if (CMAP == "No")
                {
                    var alarmByName = alarmsService.GetAlarmsByName(inventoryId, "Exists", "CM Alarm");
                    if (alarmByName == null || alarmByName.d_id == 0)
                    {
                        invData.ItemName = "No";
                        alarmsService.SaveInvData(invData);
                    }
                    else
                    {
                        alarmsService.UpdateInvData(alarmByName.d_id, inventoryId, "No", "Exists", "CM Alarm");
                    }

                }
                else if (CMAP == "N/A")
                {
                    // N/A gets its own branch with the same insert-or-update flow, so this
                    // question has three stored answers where the smoke alarm version has two.
                    var alarmByName = alarmsService.GetAlarmsByName(inventoryId, "Exists", "CM Alarm");
                    if (alarmByName == null || alarmByName.d_id == 0)
                    {
                        invData.ItemName = "N/A";
                        alarmsService.SaveInvData(invData);
                    }
                    else
                    {
                        alarmsService.UpdateInvData(alarmByName.d_id, inventoryId, "N/A", "Exists", "CM Alarm");
                    }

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
