/*
 * Handles the additional-questions part of the report page: three Yes/No groups drawn as
 * image-and-label rows, plus three location text boxes. GetAndFillAdditionalQuestions loads the
 * stored record into the shared mInvAdditionalQuestions field and shows it on the controls.
 * SetAdditionalValues copies the controls back into that field, creating it for inventroyId when
 * it is null. CheckAndSaveAdditionalValue then saves the record only when some string property
 * holds text, and resets the field to null. Option_Tapped keeps one image checked per group, and
 * GetAnsResult reads the answer back by comparing image sources with radioCheck.
 */
using System;
using System.Collections.Generic;
using TheInventoryManager.Domain.Database;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport
{
    public partial class AddNewReportPage : ContentPage
    {
        /// <summary>
        /// Nothing changes unless the user confirms the alert. After confirming, the controls are
        /// reset first, then the stored row is either blanked or deleted.
        /// </summary>
        private async void Clear_Tapped(object sender, EventArgs e)
        {
            try
            {
                var confirmdelete = await DisplayAlert(ResourceMessage.DeleteTitle, ResourceMessage.strDelete, ResourceMessage.AlertConfimYes, ResourceMessage.AlertConfimNo);
                if (confirmdelete)
                {
                    // Both images in each group become unchecked, so GetAnsResult will return an
                    // empty string for every group until a row is tapped again.
                    imgEvdPetsYes.Source = radioUnCheck;
                    imgEvdPetsNo.Source = radioUnCheck;

                    imgEvdSmokeYes.Source = radioUnCheck;
                    imgEvdSmokeNo.Source = radioUnCheck;

                    imgEvdTentYes.Source = radioUnCheck;
                    imgEvdTentNo.Source = radioUnCheck;

                    txtFuseLocation.Text = string.Empty;
                    txtWaterMeterLocation.Text = string.Empty;
                    txtStopTapLocation.Text = string.Empty;

                    // Dropping the cached record makes the next SetAdditionalValues start from a
                    // fresh object that carries only inventroyId.
                    mInvAdditionalQuestions = null;

                    // The row is read again from the service because the cached field was just
                    // cleared; an ID above zero counts as an existing row.
                    var invAdditionalModel = reportService.GetAdditionalQuesByInventoryId(inventroyId);
                    if (invAdditionalModel != null && invAdditionalModel.ID > 0)
                    {
                        // If certificate data is present, the row is kept and only the six answer
                        // and location columns are blanked, so that data survives. Otherwise the
                        // whole row is deleted.
                        if (IsneedToUpdateQuestion(invAdditionalModel))
                        {
                            invAdditionalModel.EvidenceofPets = string.Empty;
                            invAdditionalModel.Evidenceofsmoking = string.Empty;
                            invAdditionalModel.Evidenceofunauthorisedtenants = string.Empty;
                            invAdditionalModel.LocationFuseBox = string.Empty;
                            invAdditionalModel.LocationStopTap = string.Empty;
                            invAdditionalModel.LocationWaterMeter = string.Empty;
                            reportService.UpdateAdditionalQuestons(invAdditionalModel); 
                        }
                        else 
                            reportService.DeleteAdditionalQuesByInventoryId(invAdditionalModel.InventoryID, invAdditionalModel.ID);         
                    }
                }
            }
            catch (Exception exception)
            {               
                Common.DisplayErrorMessage(exception.Message);
            }
        }

        /// <summary>
        /// check the Cert values already entered then update , if not delete
        /// </summary>
        /// <param name="invAdditionalQuestions"></param>
        /// <returns></returns>
        public bool IsneedToUpdateQuestion(InvAdditionalQuestions invAdditionalQuestions)
        {
            try
            {
                // Returns true as soon as any of the three certificate check strings is non-empty
                // or any of the three expiry dates has a value. For example, a row whose only data
                // is PATCertExpiryDate returns true.
                bool isUpdate = false;
                if (!string.IsNullOrEmpty(invAdditionalQuestions.GasCertChecked) || !string.IsNullOrEmpty(invAdditionalQuestions.EICRCertChecked) || !string.IsNullOrEmpty(invAdditionalQuestions.PATCertChecked) || invAdditionalQuestions.GasCertExpiryDate.HasValue
                    || invAdditionalQuestions.EICRCertExpiryDate.HasValue || invAdditionalQuestions.PATCertExpiryDate.HasValue)
                {
                    isUpdate = true;
                }
                return isUpdate;
            }
            catch (Exception)
            {
              // Any exception, such as a null argument, yields false, which makes Clear_Tapped
              // delete the row rather than update it.
              return false;
            }
        }

        /// <summary>
        /// Get and filled id exisit
        /// </summary>
        public void GetAndFillAdditionalQuestions(int inventoryId)
        {
            try
            {
                // Whatever the service returns replaces the shared field. When it is null,
                // SetAdditionalValues will later create a new record.
                mInvAdditionalQuestions = reportService.GetAdditionalQuesByInventoryId(inventoryId);
                if (mInvAdditionalQuestions != null && mInvAdditionalQuestions.ID > 0 )
                {
                    // Only non-empty answers select an image. The test is case-insensitive through
                    // ToLower, so "YES" checks Yes, while any other text such as "No" checks No.
                    // Images are not reset here, so an earlier check stays.
                    if (!string.IsNullOrEmpty(mInvAdditionalQuestions.EvidenceofPets))
                    {
                        if (mInvAdditionalQuestions.EvidenceofPets.ToLower().Equals("yes"))
                            imgEvdPetsYes.Source = radioCheck;
                        else
                            imgEvdPetsNo.Source = radioCheck;
                    }

                    if (!string.IsNullOrEmpty(mInvAdditionalQuestions.Evidenceofsmoking))
                    {
                        if (mInvAdditionalQuestions.Evidenceofsmoking.ToLower().Equals("yes"))
                            imgEvdSmokeYes.Source = radioCheck;
                        else
                            imgEvdSmokeNo.Source = radioCheck;
                    }

                    if (!string.IsNullOrEmpty(mInvAdditionalQuestions.Evidenceofunauthorisedtenants))
                    {
                        if (mInvAdditionalQuestions.Evidenceofunauthorisedtenants.ToLower().Equals("yes"))
                            imgEvdTentYes.Source = radioCheck;
                        else
                            imgEvdTentNo.Source = radioCheck;
                    }

                    // Blank or whitespace-only locations are skipped, and the text box keeps its
                    // current text.
                    if (!string.IsNullOrWhiteSpace(mInvAdditionalQuestions.LocationFuseBox))
                        txtFuseLocation.Text = mInvAdditionalQuestions.LocationFuseBox;
                    if (!string.IsNullOrWhiteSpace(mInvAdditionalQuestions.LocationWaterMeter))                       
                        txtWaterMeterLocation.Text = mInvAdditionalQuestions.LocationWaterMeter;

                    if (!string.IsNullOrWhiteSpace(mInvAdditionalQuestions.LocationStopTap))
                        txtStopTapLocation.Text = mInvAdditionalQuestions.LocationStopTap;
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void SetAdditionalValues()
        {
            try
            {
                // A new record is tied to inventroyId, while an existing one keeps its ID and
                // InventoryID.
                if (mInvAdditionalQuestions == null)
                {
                    mInvAdditionalQuestions = new InvAdditionalQuestions();
                    mInvAdditionalQuestions.InventoryID = inventroyId;
                }
                // Answers are always overwritten, with an empty string when nothing in a group is
                // checked.
                mInvAdditionalQuestions.EvidenceofPets = GetAnsResult(stkEvdPets);
                mInvAdditionalQuestions.Evidenceofsmoking = GetAnsResult(stkEvdSmoke);
                mInvAdditionalQuestions.Evidenceofunauthorisedtenants = GetAnsResult(stkEvdtenants);
                // An empty text box never clears a location already on the object. For example, if
                // the user erases the fuse text, LocationFuseBox keeps its old value.
                if (!string.IsNullOrEmpty(txtFuseLocation.Text))
                    mInvAdditionalQuestions.LocationFuseBox = txtFuseLocation.Text;          
                if (!string.IsNullOrEmpty(txtWaterMeterLocation.Text))
                    mInvAdditionalQuestions.LocationWaterMeter = txtWaterMeterLocation.Text;
                if (!string.IsNullOrEmpty(txtStopTapLocation.Text))
                    mInvAdditionalQuestions.LocationStopTap = txtStopTapLocation.Text;
            }
            catch (Exception exception)
            {
                Common.DisplayErrorMessage(exception.Message);
            }
        }
        /// <summary>
        /// Get Result based up on the checked display value of image
        /// </summary>
        /// <param name="parentContent"></param>
        /// <returns></returns>
        public string GetAnsResult(StackLayout parentContent)
        {
            try
            {
                // Each child of the group is expected to be a row with an Image at index 0 and a
                // Label at index 1. If several rows are checked, the last one wins.
                string result = string.Empty;
                if (parentContent != null && parentContent.Children.Count > 0)
                {
                    for (int i = 0; i < parentContent.Children.Count; i++)
                    {
                        var internalStackLay = parentContent.Children[i] as StackLayout;
                        if (internalStackLay != null && internalStackLay.Children.Count > 0)
                        {
                            var imgView = internalStackLay.Children[0] as Image;
                            // The "File: " prefix is removed from the source's text so it can
                            // match radioCheck. A null Source throws here, which shows an error
                            // and returns an empty string.
                            if (imgView != null && imgView.Source.ToString().Replace("File: ", "").Equals(radioCheck))
                            {
                                var label = internalStackLay.Children[1] as Label;
                                if (label != null)
                                    result = label.Text;
                            }
                        }
                    }
                }
                // Any checked label text equal to "yes" in any case becomes "Yes", other non-empty
                // text becomes "No", and no selection stays empty.
                if (!string.IsNullOrEmpty(result))
                    result = result.ToLower().Equals("yes") ? "Yes" : "No";
                return result;
            }
            catch (Exception exception)
            {
                Common.DisplayErrorMessage(exception.Message);
                return string.Empty;
            }
        }
        /// <summary>
        /// Check if any text value of the additional questions is set
        /// </summary>
        public bool CheckIsAdditionalValueSet()
        {
            try
            {
                bool isAdditionalsetted = false;
                // Reflection walks the public properties, and only string values count. IDs and
                // dates never make the result true, but filled certificate strings do. A null
                // field makes GetType throw, which returns false.
                var properties = new List<System.Reflection.PropertyInfo>(mInvAdditionalQuestions.GetType().GetProperties());
                foreach (var p in properties)
                {
                    object value = p.GetValue(mInvAdditionalQuestions, null);
                    if (value != null)
                    {
                        var val = value as string;
                        if (val != null && !string.IsNullOrEmpty(val))
                        {
                            isAdditionalsetted = true;
                            break;
                        }
                    }
                }          
                return isAdditionalsetted;
            }
            catch (Exception exception)
            {
                Common.DisplayErrorMessage(exception.Message);
                return false;
            }
        }
        /// <summary>
        /// Save Additional Questions if any text value is set
        /// </summary>
        public void CheckAndSaveAdditionalValue()
        {
            try
            {
                // The object must be filled from the controls before the emptiness check reads it,
                // so the order of these two calls matters.
                SetAdditionalValues();
                if (CheckIsAdditionalValueSet())
                {
                    reportService.SaveAdditionalQuestion(mInvAdditionalQuestions);
                    // After a save, the next call builds a new object unless
                    // GetAndFillAdditionalQuestions reloads the record first.
                    mInvAdditionalQuestions = null;
                }
            }
            catch (Exception exception)
            {
                Common.DisplayErrorMessage(exception.Message);
            }
        }
        /// <summary>
        ///  Common event for All 3 radio buttons   
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Option_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The sender is the tapped row, and its parent StackLayout is the group that holds
                // the sibling rows.
                var stkLayoutClicked = sender as StackLayout;
                if (stkLayoutClicked != null)
                {
                    var parentStackLalyout = stkLayoutClicked.Parent as StackLayout;
                    if (parentStackLalyout != null)
                    {
                        for (int i = 0; i < parentStackLalyout.Children.Count; i++)
                        {
                            var internalChildItem = parentStackLalyout.Children[i] as StackLayout;
                            if (internalChildItem != null && internalChildItem.Children.Count > 0)
                            {
                                var imgView = internalChildItem.Children[0] as Image;
                                if (imgView != null)
                                {
                                    // Only the tapped row is checked and every sibling is
                                    // unchecked, so the group acts as a single-choice set.
                                    // Children that are not StackLayouts, or that have no leading
                                    // Image, are skipped.
                                    if (internalChildItem.Equals(stkLayoutClicked))
                                        imgView.Source = radioCheck;
                                    else
                                        imgView.Source = radioUnCheck;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Common.DisplayErrorMessage(exception.Message);
            }
        }
    }
}
