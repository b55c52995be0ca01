/*
 * Edits the certificate answers for one inventory, kept in an InvAdditionalQuestions record that
 * ReportService loads and saves: a Yes/No choice and an expiry date for each of Gas, EICR and PAT.
 * Each time the page appears, GetAndFillAdditionalQuestions loads the record into the shared field
 * mInvAdditionalQuestions and sets the radio images and date pickers from it. Save and Back both
 * go through SetAdditionalValues, which copies the controls back into that same field.
 * CheckIsAdditionalValueSet then decides whether anything is worth storing, and Back also checks
 * IsValueChanged and asks before saving. Clear resets the controls and either blanks the
 * certificate fields or deletes the stored record. For an exported inventory the Save and Clear
 * controls are disabled and Back only leaves the page.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using TheInventoryManager.Domain.Database;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions.Certificate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CertificatePage : ContentPage
    {
        /// <summary>
        /// Key of the inventory whose record is read, cleared and saved; the constructor sets it
        /// once and every database call uses it.
        /// </summary>
        public int inventoryId { get; set; }

        /// <summary>
        /// When true the page is read-only: Save and Clear are disabled and Back pops without
        /// comparing or saving.
        /// </summary>
        public bool isExported { get; set; }

        public ReportService reportService { get; set; }

        /// <summary>
        /// Working copy shared by all methods. It is null before loading, after Clear and after a
        /// save, and SetAdditionalValues then creates a new one carrying InventoryID.
        /// </summary>
        InvAdditionalQuestions mInvAdditionalQuestions;

        /// <summary>
        /// Image source that marks a radio option as chosen; GetAnsResult finds the selected answer
        /// by comparing each option image against this exact string, so the fill code and the
        /// layout must use it unchanged.
        /// </summary>
        public string radioCheck = "icon_Radio_Check.png";

        public string radioUnCheck = "icon_Radio_UnCheck.png";

        #region Constructor

        public CertificatePage(int inventoryId, bool isExported)
        {

            InitializeComponent();

            // Turns off the iOS safe-area inset for this page.
            On<iOS>().SetUseSafeArea(false);

            Common.Orientation(Utility.Orientation.Unspecified);

            // The system navigation bar is hidden and grdNavigationBar, drawn inside the page,
            // supplies the Back control instead.
            NavigationPage.SetHasNavigationBar(this, false);

            NavigationPage.SetHasBackButton(this, false);

            grdNavigationBar.IsVisible = true;

            this.inventoryId = inventoryId;

            this.isExported = isExported;

            reportService = new ReportService();

            // Blocks saving and clearing of an exported inventory; Back also skips its save prompt
            // in this case.
            if (this.isExported)
            {
                // All Editable control should disable. 
                stkSave.IsEnabled = false;
                stkClear.IsEnabled = false;
            }

            // On UWP each expiry date starts as a placeholder frame with the picker hidden;
            // GetAndFillAdditionalQuestions swaps them only for dates that are stored, and Clear
            // restores this state.
            if (Device.RuntimePlatform == "UWP")
            {
                frmGasCertiDate.IsVisible = true;
                dtGasExpiryDate.IsVisible = false;
                frmEICRCertiDate.IsVisible = true;
                dtEICRExpiryDate.IsVisible = false;
                frmPATCertiDate.IsVisible = true;
                dtPATExpiryDate.IsVisible = false;
            }
        }

        #endregion

        #region Override Method

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the working copy and controls are reloaded from the
            // database each time the page is shown.
            GetAndFillAdditionalQuestions(inventoryId);
        }

        #endregion

        #region Button Event Method

        async void BtnBack_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Exported inventories are left untouched, with no comparison and no prompt.
                if (isExported)
                {
                    Navigation.PopAsync();
                    return;
                }

                // Copies the controls into mInvAdditionalQuestions first, because both checks
                // below read that object rather than the controls.
                SetAdditionalValues();

                // The prompt appears only when at least one value is filled in and it differs from
                // the stored record; in every other case the page pops without saving.
                if (CheckIsAdditionalValueSet() && IsValueChanged())
                {
                    var IsConfirm = await UserDialogs.Instance.ConfirmAsync(ResourceMessage.saveConfirmMessage,
                       ResourceMessage.UnSavedTitle, ResourceMessage.AlertConfimYes, ResourceMessage.AlertConfimNo);

                    if (IsConfirm)
                    {
                        reportService.SaveAdditionalQuestion(mInvAdditionalQuestions);
                        // Drops the saved copy so nothing stale is reused; OnAppearing reloads it
                        // from the database anyway.
                        mInvAdditionalQuestions = null;
                    }
                }

                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                // The full exception goes to the log file, while the user sees only its message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Compares the working copy against a fresh read of the stored record and returns true at
        /// the first difference, in the three answer strings or in the three dates. Expects
        /// SetAdditionalValues to have run first, because it reads mInvAdditionalQuestions without
        /// creating it.
        /// </summary>
        public bool IsValueChanged()
        {
            try
            {
                var isChanged = false;

                var invAdditionQueFromDb = reportService.GetAdditionalQuesByInventoryId(inventoryId);

                // With no stored row (null or ID 0), the working copy is measured against a new
                // instance's default values.
                if (invAdditionQueFromDb == null || invAdditionQueFromDb.ID == 0)
                {
                    invAdditionQueFromDb = new InvAdditionalQuestions();
                }

                if (invAdditionQueFromDb != null)
                {
                    // Answers are compared with case-sensitive Equals; GetAnsResult only ever
                    // produces "Yes", "No" or an empty string.
                    if (!(mInvAdditionalQuestions.GasCertChecked.Equals(invAdditionQueFromDb.GasCertChecked))
                    || !(mInvAdditionalQuestions.EICRCertChecked.Equals(invAdditionQueFromDb.EICRCertChecked))
                    || !(mInvAdditionalQuestions.PATCertChecked.Equals(invAdditionQueFromDb.PATCertChecked)))
                    {
                        isChanged = true;
                        return isChanged;
                    }

                    else if (mInvAdditionalQuestions.GasCertExpiryDate != null && invAdditionQueFromDb.GasCertExpiryDate != null && !mInvAdditionalQuestions.GasCertExpiryDate.Value.Date.Equals(invAdditionQueFromDb.GasCertExpiryDate.Value.Date)) // Date equals by ignoring time. 
                    {
                        isChanged = true;
                        return isChanged;
                    }
                    else if ((mInvAdditionalQuestions.GasCertExpiryDate != null && invAdditionQueFromDb.GasCertExpiryDate == null) || (mInvAdditionalQuestions.GasCertExpiryDate == null && invAdditionQueFromDb.GasCertExpiryDate != null))
                    {
                        isChanged = true;
                        return isChanged;
                    }


                    // Each date counts as changed when exactly one side is null, or when both are
                    // set on different calendar days. Time of day is ignored, so a value stored at
                    // 09:00 and one rebuilt at 17:30 on the same day are equal. Gas is checked
                    // first, then EICR, then PAT.
                    if (mInvAdditionalQuestions.EICRCertExpiryDate != null && invAdditionQueFromDb.EICRCertExpiryDate != null && !mInvAdditionalQuestions.EICRCertExpiryDate.Value.Date.Equals(invAdditionQueFromDb.EICRCertExpiryDate.Value.Date)) // Date equals by ignoring time. 
                    {
                        isChanged = true;
                        return isChanged;
                    }
                    else if ((mInvAdditionalQuestions.EICRCertExpiryDate != null && invAdditionQueFromDb.EICRCertExpiryDate == null) || (mInvAdditionalQuestions.EICRCertExpiryDate == null && invAdditionQueFromDb.EICRCertExpiryDate != null))
                    {
                        isChanged = true;
                        return isChanged;
                    }

                    if (mInvAdditionalQuestions.PATCertExpiryDate != null && invAdditionQueFromDb.PATCertExpiryDate != null && !mInvAdditionalQuestions.PATCertExpiryDate.Value.Date.Equals(invAdditionQueFromDb.PATCertExpiryDate.Value.Date)) // Date equals by ignoring time. 
                    {
                        isChanged = true;
                        return isChanged;
                    }
                    else if ((mInvAdditionalQuestions.PATCertExpiryDate != null && invAdditionQueFromDb.PATCertExpiryDate == null) || (mInvAdditionalQuestions.PATCertExpiryDate == null && invAdditionQueFromDb.PATCertExpiryDate != null))
                    {
                        isChanged = true;
                        return isChanged;
                    }
                }

                return isChanged;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        async void Clear_Tapped(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Nothing changes unless the user confirms the delete prompt.
                if (await DisplayAlert(ResourceMessage.DeleteTitle, ResourceMessage.strDelete, ResourceMessage.AlertConfimYes, ResourceMessage.AlertConfimNo))
                {
                    imgGasCertYes.Source = radioUnCheck;
                    imgGasCertNo.Source = radioUnCheck;
                    dtGasExpiryDate.NullableDate = null;

                    imgEICRCertYes.Source = radioUnCheck;
                    imgEICRCertNo.Source = radioUnCheck;
                    dtEICRExpiryDate.NullableDate = null;

                    imgPATCertYes.Source = radioUnCheck;
                    imgPATCertNo.Source = radioUnCheck;
                    dtPATExpiryDate.NullableDate = null;

                    // Discards the working copy so the next SetAdditionalValues builds a fresh
                    // model instead of writing into the record being cleared or deleted.
                    mInvAdditionalQuestions = null;

                    // Restores the UWP placeholder frames set up in the constructor.
                    if (Device.RuntimePlatform == "UWP")
                    {
                        frmGasCertiDate.IsVisible = true;
                        dtGasExpiryDate.IsVisible = false;
                        frmEICRCertiDate.IsVisible = true;
                        dtEICRExpiryDate.IsVisible = false;
                        frmPATCertiDate.IsVisible = true;
                        dtPATExpiryDate.IsVisible = false;
                    }

                    // The stored record is read again because the working copy was just discarded;
                    // if no row exists (null or ID 0), only the controls are cleared.
                    var invAdditionQueFromDb = reportService.GetAdditionalQuesByInventoryId(inventoryId);

                    if (invAdditionQueFromDb != null && invAdditionQueFromDb.ID > 0)
                    {

                        // If the row still holds any of its other text answers, only the six
                        // certificate fields are blanked and the row is updated; otherwise the
                        // whole row is deleted.
                        if (IsneedToUpdateQuestion(invAdditionQueFromDb))
                        {
                            invAdditionQueFromDb.GasCertChecked = string.Empty;
                            invAdditionQueFromDb.GasCertExpiryDate = null;
                            invAdditionQueFromDb.EICRCertChecked = string.Empty;
                            invAdditionQueFromDb.EICRCertExpiryDate = null;
                            invAdditionQueFromDb.PATCertChecked = string.Empty;
                            invAdditionQueFromDb.PATCertExpiryDate = null;

                            reportService.UpdateAdditionalQuestons(invAdditionQueFromDb);
                        }
                        else
                        {
                            reportService.DeleteAdditionalQuesByInventoryId(invAdditionQueFromDb.InventoryID, invAdditionQueFromDb.ID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Returns true when any of the six non-certificate text fields of the record is non-empty,
        /// meaning a delete would lose data kept alongside the certificates. Any exception returns
        /// false, which sends Clear down the delete path.
        /// </summary>
        public bool IsneedToUpdateQuestion(InvAdditionalQuestions invAdditionalQuestions)
        {
            try
            {
                var isUpdate = false;

                if (!(String.IsNullOrEmpty(invAdditionalQuestions.EvidenceofPets)) || !(String.IsNullOrEmpty(invAdditionalQuestions.Evidenceofsmoking))
                || !(String.IsNullOrEmpty(invAdditionalQuestions.Evidenceofunauthorisedtenants)) || !(String.IsNullOrEmpty(invAdditionalQuestions.LocationFuseBox))
                || !(String.IsNullOrEmpty(invAdditionalQuestions.LocationStopTap)) || !(String.IsNullOrEmpty(invAdditionalQuestions.LocationWaterMeter)))
                {
                    isUpdate = true;
                }

                return isUpdate;

            }
            catch (Exception)
            {
                return false;
            }
        }

        async void BtnSave_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // The sender is cast to StackLayout, so this handler expects the tap to come from
                // the Save layout.
                var btnSave = (StackLayout)sender;

                // Pulses the button up to 110% and back, 100 ms each way, about 200 ms in total,
                // before saving.
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);

                await btnSave.ScaleTo(1, 100, Easing.Linear);

                CheckAndSaveAdditionalValue();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);

            }
        }

        #endregion

        #region Common Function

        /// <summary>
        /// Replaces the working copy with the stored record and sets the controls only when the row
        /// exists (ID above zero); otherwise the controls keep what they already show.
        /// </summary>
        public void GetAndFillAdditionalQuestions(int inventoryId)
        {
            try
            {
                mInvAdditionalQuestions = reportService.GetAdditionalQuesByInventoryId(inventoryId);

                if (mInvAdditionalQuestions != null && mInvAdditionalQuestions.ID > 0)
                {
                    // "yes" in any letter case checks the Yes image and any other non-empty text
                    // checks No; an empty answer leaves both images unchanged.
                    if (!string.IsNullOrEmpty(mInvAdditionalQuestions.GasCertChecked))
                    {
                        if (mInvAdditionalQuestions.GasCertChecked.ToLower().Equals("yes"))
                        {
                            imgGasCertYes.Source = radioCheck;
                        }
                        else
                        {
                            imgGasCertNo.Source = radioCheck;
                        }
                    }

                    // DateTime.MinValue is treated like null, as an unset date.
                    if (mInvAdditionalQuestions.GasCertExpiryDate != null && mInvAdditionalQuestions.GasCertExpiryDate != DateTime.MinValue)
                    {
                        if (mInvAdditionalQuestions.GasCertExpiryDate != null)
                        {
                            dtGasExpiryDate.Date = mInvAdditionalQuestions.GasCertExpiryDate.Value;

                            // NullableDate is assigned directly only when the stored day is today;
                            // for any other day only Date is set.
                            if (mInvAdditionalQuestions.GasCertExpiryDate.Value.Date == DateTime.Now.Date)
                            {
                                dtGasExpiryDate.NullableDate = mInvAdditionalQuestions.GasCertExpiryDate.Value;
                            }

                            // On UWP the placeholder frame is replaced by the picker only when a
                            // date is stored.
                            if (Device.RuntimePlatform == "UWP")
                            {
                                frmGasCertiDate.IsVisible = false;
                                dtGasExpiryDate.IsVisible = true;
                            }
                        }
                    }

                    // EICR and PAT below repeat the answer and date rules used for Gas.
                    if (!string.IsNullOrEmpty(mInvAdditionalQuestions.EICRCertChecked))
                    {
                        if (mInvAdditionalQuestions.EICRCertChecked.ToLower().Equals("yes"))
                        {
                            imgEICRCertYes.Source = radioCheck;
                        }
                        else
                        {
                            imgEICRCertNo.Source = radioCheck;
                        }
                    }

                    if (mInvAdditionalQuestions.EICRCertExpiryDate != null && mInvAdditionalQuestions.EICRCertExpiryDate != DateTime.MinValue)
                    {
                        if (mInvAdditionalQuestions.EICRCertExpiryDate != null)
                        {
                            dtEICRExpiryDate.Date = mInvAdditionalQuestions.EICRCertExpiryDate.Value;

                            if (mInvAdditionalQuestions.EICRCertExpiryDate.Value.Date == DateTime.Now.Date)
                            {
                                dtEICRExpiryDate.NullableDate = mInvAdditionalQuestions.EICRCertExpiryDate.Value;
                            }

                            if (Device.RuntimePlatform == "UWP")
                            {
                                frmEICRCertiDate.IsVisible = false;
                                dtEICRExpiryDate.IsVisible = true;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(mInvAdditionalQuestions.PATCertChecked))
                    {
                        if (mInvAdditionalQuestions.PATCertChecked.ToLower().Equals("yes"))
                        {
                            imgPATCertYes.Source = radioCheck;
                        }
                        else
                        {
                            imgPATCertNo.Source = radioCheck;
                        }
                    }

                    if (mInvAdditionalQuestions.PATCertExpiryDate != null && mInvAdditionalQuestions.PATCertExpiryDate != DateTime.MinValue)
                    {
                        if (mInvAdditionalQuestions.PATCertExpiryDate != null)
                        {
                            dtPATExpiryDate.Date = mInvAdditionalQuestions.PATCertExpiryDate.Value;

                            if (mInvAdditionalQuestions.PATCertExpiryDate.Value.Date == DateTime.Now.Date)
                            {
                                dtPATExpiryDate.NullableDate = mInvAdditionalQuestions.PATCertExpiryDate.Value;
                            }

                            if (Device.RuntimePlatform == "UWP")
                            {
                                frmPATCertiDate.IsVisible = false;
                                dtPATExpiryDate.IsVisible = true;
                            }
                        }
                    }



                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Copies the three answers and dates from the controls into mInvAdditionalQuestions,
        /// creating one tied to inventoryId when none is loaded. Errors show a message and leave
        /// the copy partly updated.
        /// </summary>
        public void SetAdditionalValues()
        {
            try
            {
                if (mInvAdditionalQuestions == null)
                {
                    mInvAdditionalQuestions = new InvAdditionalQuestions();
                    mInvAdditionalQuestions.InventoryID = inventoryId;
                }

                mInvAdditionalQuestions.GasCertChecked = GetAnsResult(stkGasCert);

                // A date is taken when the picker holds a real date and NullableDate is set. The
                // stored value is that day plus the current time of day, so a day picked at 00:00
                // and saved at 14:30 becomes that day at 14:30. If neither branch matches, the
                // date already on the working copy stays as it was.
                if (dtGasExpiryDate.Date != DateTime.MinValue && dtGasExpiryDate.NullableDate != null)
                {
                    mInvAdditionalQuestions.GasCertExpiryDate = dtGasExpiryDate.Date.Add(DateTime.Now.TimeOfDay);
                }
                else if (dtGasExpiryDate.Date != DateTime.MinValue && Device.RuntimePlatform == "UWP" && dtGasExpiryDate.IsVisible && !frmGasCertiDate.IsVisible)
                {
                    // On UWP, a picker that is shown with its placeholder hidden counts as chosen
                    // even without NullableDate; NullableDate is filled in so the control matches
                    // the stored value.
                    dtGasExpiryDate.NullableDate = dtGasExpiryDate.Date;
                    mInvAdditionalQuestions.GasCertExpiryDate = dtGasExpiryDate.Date.Add(DateTime.Now.TimeOfDay);
                }

                // EICR and PAT follow the same answer and date rules as Gas.
                mInvAdditionalQuestions.EICRCertChecked = GetAnsResult(stkEICRCert);

                if (dtEICRExpiryDate.Date != DateTime.MinValue && dtEICRExpiryDate.NullableDate != null)
                {
                    mInvAdditionalQuestions.EICRCertExpiryDate = dtEICRExpiryDate.Date.Add(DateTime.Now.TimeOfDay);
                }
                else if (dtEICRExpiryDate.Date != DateTime.MinValue && Device.RuntimePlatform == "UWP" && dtEICRExpiryDate.IsVisible && !frmEICRCertiDate.IsVisible)
                {
                    dtEICRExpiryDate.NullableDate = dtEICRExpiryDate.Date;
                    mInvAdditionalQuestions.EICRCertExpiryDate = dtEICRExpiryDate.Date.Add(DateTime.Now.TimeOfDay);
                }

                mInvAdditionalQuestions.PATCertChecked = GetAnsResult(stkPATCert);

                if (dtPATExpiryDate.Date != DateTime.MinValue && dtPATExpiryDate.NullableDate != null)
                {
                    mInvAdditionalQuestions.PATCertExpiryDate = dtPATExpiryDate.Date.Add(DateTime.Now.TimeOfDay);
                }
                else if (dtPATExpiryDate.Date != DateTime.MinValue && Device.RuntimePlatform == "UWP" && dtPATExpiryDate.IsVisible && !frmPATCertiDate.IsVisible)
                {
                    dtPATExpiryDate.NullableDate = dtPATExpiryDate.Date;
                    mInvAdditionalQuestions.PATCertExpiryDate = dtPATExpiryDate.Date.Add(DateTime.Now.TimeOfDay);
                }



            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Scans each child layout of parentContent for one shaped as Image then Label whose image
        /// source, with its "File: " prefix removed, equals radioCheck, and takes that label's
        /// text; if several match, the last one wins. The text is then normalised: "yes" in any
        /// case becomes "Yes", any other non-empty text becomes "No", and no checked option gives
        /// an empty string. For example, a checked option labelled "YES" yields "Yes". Errors show
        /// a message and return an empty string.
        /// </summary>
        public string GetAnsResult(StackLayout parentContent)
        {
            try
            {
                var result = string.Empty;

                if (parentContent != null && parentContent.Children.Count > 0)
                {
                    for (int i = 0; i < parentContent.Children.Count; i++)
                    {
                        if ((parentContent.Children[i] as StackLayout) is StackLayout ansContent && ansContent.Children.Count > 0)
                        {
                            if ((ansContent.Children[0] as Image) is Image img && img.Source.ToString().Replace("File: ", "").Equals(radioCheck) && (ansContent.Children[1] as Label) is Label lbl)
                            {
                                result = lbl.Text;

                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(result))
                {
                    result = result.ToLower().Equals("yes") ? "Yes" : "No";
                }

                return result;
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Uses reflection over every public property of the working copy and returns true at the
        /// first non-empty string, or the first DateTime whose date is not MinValue. A nullable
        /// DateTime with a value boxes to DateTime and matches; nulls and numeric properties such
        /// as ID are skipped, so a new model carrying only its InventoryID counts as empty. All
        /// string properties count, not just the certificate ones. Requires mInvAdditionalQuestions
        /// to be non-null; errors show a message and return false.
        /// </summary>
        public bool CheckIsAdditionalValueSet()
        {
            try
            {
                bool isValueSet = false;

                foreach (var prop in new List<System.Reflection.PropertyInfo>(mInvAdditionalQuestions.GetType().GetProperties()))
                {
                    var value = prop.GetValue(mInvAdditionalQuestions, null);

                    if (value != null)
                    {
                        if (value is string ans && !string.IsNullOrEmpty(ans))
                        {
                            isValueSet = true;
                            break;
                        }
                        else if (value is DateTime date)
                        {
                            if (date.Date != DateTime.MinValue)
                            {
                                isValueSet = true;
                                break;
                            }
                        }
                    }
                }

                return isValueSet;
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Save path: rebuilds the working copy from the controls, stores it only if something is
        /// filled in, and drops the copy after saving. The page is popped whether or not anything
        /// was saved.
        /// </summary>
        public void CheckAndSaveAdditionalValue()
        {
            try
            {
                SetAdditionalValues();

                if (CheckIsAdditionalValueSet())
                {
                    reportService.SaveAdditionalQuestion(mInvAdditionalQuestions);
                    mInvAdditionalQuestions = null;
                }

                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion
    }
}
