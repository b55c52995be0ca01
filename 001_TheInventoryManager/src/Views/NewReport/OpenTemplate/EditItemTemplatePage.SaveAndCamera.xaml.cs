/*
 * Code-behind for a page that edits one inspection item. Controls are built at run time inside the
 * first Grid of slContaints, with one StackLayout per item whose ClassId is "stk" plus its
 * InspectionItemID. The save, photo and camera paths each walk those controls, copy what is on
 * screen into the FieldAnswer of every entry in inspectionItems, and write each item back through
 * sectionItemService.UpdateInspItems. They then pop the page, open the photo page or start a
 * capture. Reading and persisting always come before any navigation or capture, so the stored rows
 * match the screen when the page is covered or left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using HtmlAgilityPack;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Camera;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.NewTemplate;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.OpenTemplate
{
    public partial class EditItemTemplatePage : ContentPage
    {
        /// <summary>
        /// Sets every option image in one group back to the unchecked radio icon. Only the first
        /// child of slContaints is searched, and it must be a Grid. In that Grid, only StackLayouts
        /// whose ClassId equals classId are used. Within each one, every nested StackLayout whose
        /// first child is an Image gets reset. Other children are left untouched, and so are nested
        /// stacks that do not start with an Image.
        /// </summary>
        public void ResetOption(string classId)
        {
            if (slContaints.Children != null && slContaints.Children.Count > 0)
            {
                if (slContaints.Children[0] is Grid gdmain && gdmain.Children != null && gdmain.Children.Count > 0)
                {
                    for (int itemIndex = 0; itemIndex < gdmain.Children.Count; itemIndex++)
                    {
                        if (gdmain.Children[itemIndex] is StackLayout gdStkMain && gdStkMain.ClassId.Equals(classId) && gdStkMain.Children != null && gdStkMain.Children.Count > 0)
                        {
                            for (int innerGdIndex = 0; innerGdIndex < gdStkMain.Children.Count; innerGdIndex++)
                            {
                                if (gdStkMain.Children[innerGdIndex] is StackLayout stkMain)
                                {
                                    if (stkMain.Children[0] is Image img)
                                    {
                                        // The unchecked icon is assigned by file name, so it
                                        // resolves like any other image file in the app.
                                        img.Source = "icon_Radio_UnCheck.png";
                                    }

                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Persists the answers and then leaves the page, because true is passed as isNavigate.
        /// SaveInspItem logs and shows its own errors, so this catch only sees what is thrown
        /// outside that call.
        /// </summary>
        void btnSaveItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                SaveInspItem(true);
            }
            catch (Exception ex)
            {
                // Errors are appended to the file log as a new line holding " [Error] " and the
                // full exception text. Only the short message is shown to the user.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the current item after the user confirms. The button briefly pulses, then a
        /// confirmation popup opens, and the delete runs inside that popup's isRefresh handler.
        /// </summary>
        async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The handler expects a StackLayout as sender. Any other sender throws
                // InvalidCastException, which the catch below logs.
                var stk = (StackLayout)sender;
                // The press effect scales to 1.1 and back to 1, taking 100 ms each way. The popup
                // only opens after both steps finish.
                await stk.ScaleTo(1.1, 100, Easing.Linear);
                await stk.ScaleTo(1, 100, Easing.Linear);

                DeleteConfirmationPopupPage deleteConfirmation = new DeleteConfirmationPopupPage(ResourceMessage.DeleteTitle, ResourceMessage.deleteRecord, null);
                // The push is not awaited. The isRefresh handler is attached right after it,
                // before the user can answer.
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(deleteConfirmation);

                deleteConfirmation.isRefresh += (object sen, EventArgs eve) =>
                {
                    // The popup passes its answer as the sender, and Convert.ToBoolean turns it
                    // into true when the user confirmed.
                    if (Convert.ToBoolean(sen))
                    {
                        // Headers are fetched for the current inventory and category, so the count
                        // covers every item in that category.
                        List<InspectionItemHeader> inspectionItemHeaders = sectionItemService.GetLastInspItemHeader(inventoryId, categoryName);

                        // An item may only be deleted while its category has more than one. For
                        // example, with 2 headers the delete runs, but with 1 the user sees
                        // unableDelete and nothing is removed.
                        if (inspectionItemHeaders.Count() > 1)
                        {
                            // Item rows and the header row are deleted first. Draft media and
                            // photos are then deleted whatever those results were, but only the
                            // first two results decide which message is shown.
                            var idelete = sectionItemService.DeleteInspItem(inventoryId, InspItemId);
                            var idelete1 = sectionItemService.DeleteInspItemHeader(inventoryId, InspItemId);

                            sectionItemService.DeleteDraftMedia(inventoryId, InspItemId);
                            sectionItemService.DeleteInspPhoto(inventoryId, InspItemId);

                            if (idelete && idelete1)
                            {
                                Common.DisplaySuccessMessage(ResourceMessage.tempDelete, 2);
                                // Cleared before popping, just as SaveInspItem does when it
                                // navigates away.
                                isUIUpdated = false;
                                Navigation.PopAsync();
                            }
                            else
                            {
                                Common.DisplayErrorMessage(ResourceMessage.tempDelete);
                            }
                        }
                        else
                        {
                            Common.DisplayInfoMessage(ResourceMessage.unableDelete);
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
        /// Opens the photo page for this item once the current answers are saved. It reads
        /// text-area, select-list and checkbox answers from the controls and persists every item.
        /// Any Recommendations, Comments or Condition text not yet in the note dictionary is
        /// offered for adding. An exported report is not changed, and only rptNotEdited is shown.
        /// </summary>
        void btnGetPoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!isExported)
                {
                    // Every child of slContaints is treated as a row Grid. Each inspection item's
                    // stack is looked up inside it by ClassId.
                    foreach (View row in slContaints.Children)
                    {
                        Grid gdmain = row as Grid;

                        foreach (InspectionItem inspectionItem in inspectionItems)
                        {
                            // For a text area, only the child at index 1 of the item's stack is
                            // read, and its first child must be an ExtEditor. If no editor is
                            // found, FieldAnswer keeps its previous value.
                            if (inspectionItem.FieldType == AppConstants.FieldType.qaTextArea)
                            {
                                int ctrlCount = 0;
                                StackLayout stkmain = gdmain.Children.Where(x => x.ClassId == "stk" + inspectionItem.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;
                                foreach (View ctrls in stkmain.Children)
                                {
                                    if (ctrlCount == 1)
                                    {

                                        var item = (ctrls as StackLayout).Children.FirstOrDefault() as ExtEditor;
                                        if (item != null)
                                        {
                                            // The editor text is copied as it is, so a null Text
                                            // gives a null FieldAnswer here. SaveInspItem turns
                                            // null into an empty string instead.
                                            inspectionItem.FieldAnswer = item.Text;
                                        }
                                    }

                                    ctrlCount++;
                                }
                            }
                            else if (inspectionItem.FieldType == AppConstants.FieldType.qaSelectList)
                            {
                                // For a select list, the same index-1 child is used, but the
                                // picker is taken from its last child rather than its first.
                                int ctrlCount = 0;
                                StackLayout stkmain = gdmain.Children.Where(x => x.ClassId == "stk" + inspectionItem.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;
                                foreach (View ctrls in stkmain.Children)
                                {
                                    if (ctrlCount == 1)
                                    {
                                        // For a select list, this path reads the SelectedItem of
                                        // the ExtRoundPicker, as SaveInspItem does.
                                        var item = (ctrls as StackLayout).Children.LastOrDefault() as ExtRoundPicker;

                                        if (item != null)
                                        {
                                            // Convert.ToString turns a null SelectedItem into an
                                            // empty string, so a list with no selection is saved
                                            // as "".
                                            inspectionItem.FieldAnswer = Convert.ToString(item.SelectedItem);
                                        }
                                    }

                                    ctrlCount++;
                                }
                            }
                            else if (inspectionItem.FieldType == AppConstants.FieldType.qaSelectedListCheck)
                            {
                                // For a checkbox item, every direct child of the stack is checked.
                                // The CheckBox is the one whose ClassId is "chk" plus the item's
                                // id.
                                StackLayout stkmain = gdmain.Children.Where(x => x.ClassId == "stk" + inspectionItem.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;
                                foreach (View ctrls in stkmain.Children)
                                {
                                    if (ctrls.ClassId == "chk" + inspectionItem.InspectionItemID.ToString())
                                    {
                                        // A checked box stores "true" and an unchecked one
                                        // "false", as SaveInspItem does.
                                        if ((ctrls as CheckBox).IsChecked)
                                        {
                                            inspectionItem.FieldAnswer = "true";
                                        }
                                        else
                                        {
                                            inspectionItem.FieldAnswer = "false";
                                        }

                                    }
                                }
                            }
                        }

                    }

                    // Every item is written back, including field types this method does not read,
                    // such as signatures. Those are stored with the FieldAnswer they already held.
                    foreach (InspectionItem inspectionItem in inspectionItems)
                    {
                        sectionItemService.UpdateInspItems(inventoryId, inspectionItem.ItemID,
                                    inspectionItem.FieldAnswer, inspectionItem.FieldType, inspectionItem.InspectionItemID);
                    }

                    // Takes the answers of items named exactly Recommendations, Comments or
                    // Condition, in the order of inspectionItems. Empty or null answers are
                    // skipped.
                    string[] descriptionFields = inspectionItems.Where(x => x.FieldName== "Recommendations" || x.FieldName== "Comments" || x.FieldName== "Condition").Select(y => y.FieldAnswer).ToArray();
                    foreach (string desc in descriptionFields)
                    {
                        if (!string.IsNullOrEmpty(desc))
                        {
                            // The note dictionary is searched by category and by the exact answer
                            // text. A null result means the text is not stored yet.
                            var repRecommendation = disctionaryService.GetInspNoteDict(categoryId, desc);

                            if (repRecommendation == null)
                            {
                                // One popup opens for each missing text. If two of the three
                                // fields are new, two popups are stacked.
                                var popupPage = new AddToNoteDiscPopupPage(categoryId, desc);
                                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(popupPage);

                                popupPage.isRefresh += (object s1, EventArgs e1) =>
                                {
                                };
                            }
                        }
                    }

                    // The photo page is pushed straight away without waiting for the popups to
                    // close. It gets the inventory, item id, item name and exported flag.
                    Navigation.PushAsync(new EditItemTemplatePhotoPage(inventoryId, InspItemId, itemName, isExported));

                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Reads every supported control back into inspectionItems and persists all items. The same
        /// lookup is used as on the photo and camera paths: the row stack is found by "stk" plus
        /// the id, and the input sits at child index 1. Signature controls are also handled here.
        /// Non-blank text-area and signature answers are added to dictionaryItem. With isNavigate
        /// false, the method only saves. Failures are logged and shown but not rethrown, so a
        /// caller cannot tell whether the save succeeded.
        /// </summary>
        public void SaveInspItem(bool isNavigate = false)
        {
            try
            {
                foreach (View row in slContaints.Children)
                {
                    Grid gdmain = row as Grid;

                    foreach (InspectionItem inspectionItem in inspectionItems)
                    {
                        if (inspectionItem.FieldType == AppConstants.FieldType.qaTextArea)
                        {
                            int ctrlCount = 0;
                            StackLayout stkmain = gdmain.Children.Where(x => x.ClassId == "stk" + inspectionItem.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;
                            foreach (View ctrls in stkmain.Children)
                            {
                                if (ctrlCount == 1)
                                {

                                    var item = (ctrls as StackLayout).Children.FirstOrDefault() as ExtEditor;
                                    if (item != null)
                                    {
                                        // Null editor text is stored as an empty string, so a text
                                        // area that was found never leaves FieldAnswer null.
                                        inspectionItem.FieldAnswer = item.Text != null ? item.Text : string.Empty;
                                        if (!string.IsNullOrWhiteSpace(inspectionItem.FieldAnswer))
                                        {
                                            // Only answers with visible characters are collected.
                                            // An answer of "  " is saved but not added.
                                            dictionaryItem.Add(inspectionItem.FieldAnswer);
                                        }
                                    }
                                }

                                ctrlCount++;
                            }
                        }

                        // A select list stores the picker's SelectedItem as text. When nothing is
                        // selected, Convert.ToString yields an empty string.
                        if (inspectionItem.FieldType == AppConstants.FieldType.qaSelectList)
                        {
                            int ctrlCount = 0;
                            StackLayout stkmain = gdmain.Children.Where(x => x.ClassId == "stk" + inspectionItem.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;
                            foreach (View ctrls in stkmain.Children)
                            {
                                if (ctrlCount == 1)
                                {
                                    var item = (ctrls as StackLayout).Children.LastOrDefault() as ExtRoundPicker;

                                    if (item != null)
                                    {
                                        inspectionItem.FieldAnswer = Convert.ToString(item.SelectedItem);
                                    }
                                }

                                ctrlCount++;
                            }
                        }
                        else if (inspectionItem.FieldType == AppConstants.FieldType.qaSelectedListCheck)
                        {
                            StackLayout stkmain = gdmain.Children.Where(x => x.ClassId == "stk" + inspectionItem.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;

                            foreach (View ctrls in stkmain.Children)
                            {
                                if (ctrls.ClassId == "chk" + inspectionItem.InspectionItemID.ToString())
                                {
                                    Label item = (stkmain.Children.LastOrDefault()) as Label;

                                    // The check state is stored as the literal "true" or "false",
                                    // here and on the photo, camera and gallery paths alike.
                                    if ((ctrls as CheckBox).IsChecked)
                                    {
                                        inspectionItem.FieldAnswer = "true";
                                    }
                                    else
                                    {
                                        inspectionItem.FieldAnswer = "false";
                                    }
                                }
                            }
                        }
                        else if (inspectionItem.FieldType == AppConstants.FieldType.qaSignatureControl)
                        {
                            // A signature item is read like a text area: the ExtEditor is the
                            // first child of the stack at index 1, and its non-blank text also
                            // goes into dictionaryItem.
                            int ctrlCount = 0;
                            StackLayout stkmain = gdmain.Children.Where(x => x.ClassId == "stk" + inspectionItem.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;
                            foreach (View ctrls in stkmain.Children)
                            {
                                if (ctrlCount == 1)
                                {

                                    var item = (ctrls as StackLayout).Children.FirstOrDefault() as ExtEditor;
                                    if (item != null)
                                    {
                                        inspectionItem.FieldAnswer = item.Text != null ? item.Text : string.Empty;
                                        if (!string.IsNullOrWhiteSpace(inspectionItem.FieldAnswer))
                                        {
                                            dictionaryItem.Add(inspectionItem.FieldAnswer);
                                        }
                                    }
                                }

                                ctrlCount++;
                            }
                        }
                    }
                }

                // All reading happens first, then each item is written. If reading throws, nothing
                // from this call is persisted.
                foreach (InspectionItem inspectionItem in inspectionItems)
                {
                    sectionItemService.UpdateInspItems(inventoryId, inspectionItem.ItemID,
                                inspectionItem.FieldAnswer, inspectionItem.FieldType, inspectionItem.InspectionItemID);
                }
                // The page is popped only when the caller asks for it. The pop itself is not
                // awaited.
                if (isNavigate)
                {
                    isUIUpdated = false;
                    Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Looks up the platform's ISpeechRecognition service and awaits VoiceRecognize, returning
        /// its string result unchanged to the caller.
        /// </summary>
        public async Task<string> WaitForSpeechToText()
        {
            var result = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
            return result;

        }

        /// <summary>
        /// Saves the current answers, then captures a photo for this item. If isUseCustomCamera is
        /// false, the EditItemTemplateCamera page is opened. Otherwise Plugin.Media takes the
        /// photo, and its bytes go to ProcessPhoto. Exported reports only show rptNotEdited, and
        /// the button does not animate.
        /// </summary>
        async void btnCamera_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnCamera = (StackLayout)sender;
                if (!isExported)
                {
                    await btnCamera.ScaleTo(1.1, 100, Easing.Linear);
                    // The pulse grows linearly and settles back with a bounce, 100 ms per step.
                    await btnCamera.ScaleTo(1, 100, Easing.BounceOut);

                    // If the device has no usable camera, the method shows an alert and returns
                    // before anything is saved. The alert is not awaited.
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        DisplayAlert(ResourceMessage.notification, "No camera avaialble.", "OK");
                        return;
                    }

                    // Answers are read the same way as on the photo path. Signature items are not
                    // read here and are persisted with their existing FieldAnswer.
                    foreach (View row in slContaints.Children)
                    {
                        Grid gdmain = row as Grid;

                        foreach (InspectionItem inspectionItem in inspectionItems)
                        {
                            if (inspectionItem.FieldType == AppConstants.FieldType.qaTextArea)
                            {
                                int ctrlCount = 0;

                                StackLayout stkmain = gdmain.Children.Where(x => x.ClassId == "stk" + inspectionItem.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;

                                foreach (View ctrls in stkmain.Children)
                                {
                                    if (ctrlCount == 1)
                                    {

                                        var item = (ctrls as StackLayout).Children.FirstOrDefault() as ExtEditor;
                                        if (item != null)
                                        {
                                            inspectionItem.FieldAnswer = item.Text;
                                        }
                                    }

                                    ctrlCount++;
                                }
                            }
                            else if (inspectionItem.FieldType == AppConstants.FieldType.qaSelectList)
                            {
                                int ctrlCount = 0;
                                StackLayout stkmain = gdmain.Children.Where(x => x.ClassId == "stk" + inspectionItem.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;
                                foreach (View ctrls in stkmain.Children)
                                {
                                    if (ctrlCount == 1)
                                    {
                                        var item = (ctrls as StackLayout).Children.LastOrDefault() as ExtRoundPicker;

                                        if (item != null)
                                        {
                                            inspectionItem.FieldAnswer = Convert.ToString(item.SelectedItem);
                                        }
                                    }

                                    ctrlCount++;
                                }
                            }
                            else if (inspectionItem.FieldType == AppConstants.FieldType.qaSelectedListCheck)
                            {
                                StackLayout stkmain = gdmain.Children.Where(x => x.ClassId == "stk" + inspectionItem.InspectionItemID.ToString()).FirstOrDefault() as StackLayout;
                                foreach (View ctrls in stkmain.Children)
                                {
                                    if (ctrls.ClassId == "chk" + inspectionItem.InspectionItemID.ToString())
                                    {
                                        if ((ctrls as CheckBox).IsChecked)
                                        {
                                            inspectionItem.FieldAnswer = "true";
                                        }
                                        else
                                        {
                                            inspectionItem.FieldAnswer = "false";
                                        }
                                    }
                                }
                            }
                        }

                    }

                    // Answers are persisted before any permission prompt or capture, so they are
                    // already stored when the camera page covers this one.
                    foreach (InspectionItem inspectionItem in inspectionItems)
                    {
                        sectionItemService.UpdateInspItems(inventoryId, inspectionItem.ItemID,
                                    inspectionItem.FieldAnswer, inspectionItem.FieldType, inspectionItem.InspectionItemID);
                    }

                    // The stored camera status is checked first. If it is not granted, camera and
                    // storage access are requested together, and the camera entry of the result
                    // replaces the status.
                    var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    if (cameraStatus != PermissionStatus.Granted)
                    {
                        var requestedStatus = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Storage);
                        cameraStatus = requestedStatus[Permission.Camera];
                    }

                    // The status is read from the platform again. If the camera is still not
                    // granted, Android also gets a toast, the app settings open, and the method
                    // returns without a capture.
                    if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera) != PermissionStatus.Granted)
                    {
                        if (Device.OS == TargetPlatform.Android)
                        {
                            DependencyService.Get<IToastMessage>().LongAlert(ResourceMessage.strNoCamPermission);
                        }

                        CrossPermissions.Current.OpenAppSettings();
                        return;
                    }

                    if (cameraStatus == PermissionStatus.Granted)
                    {
                        isRefresh = true;
                        if (!isUseCustomCamera)
                        {
                            // When the camera page raises IsRefresh, the images for this item are
                            // reloaded so new photos show up on return.
                            EditItemTemplateCamera popupPage = new EditItemTemplateCamera(inventoryId, InspItemId);
                            popupPage.IsRefresh += (object s1, EventArgs e1) =>
                            {
                                GetImageByItemId(inventoryId, InspItemId);
                            };
                            Navigation.PushAsync(popupPage);
                        }
                        else
                        {
                            MediaFile file = new MediaFile("", null, null, null, null);
                            // Asks for a small photo from the rear camera at quality 100.
                            // Plugin.Media returns null if the user cancels, and then nothing is
                            // processed.
                            MediaFile photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
                            {
                                PhotoSize = PhotoSize.Small,
                                CompressionQuality = 100,
                                DefaultCamera = CameraDevice.Rear,
                            });

                            if (photo != null)
                            {
                                byte[] PhotoByteArray;
                                // The stream is taken with the image rotated for external storage,
                                // then copied in full into memory, so ProcessPhoto gets a byte
                                // array.
                                Stream stream = photo.GetStreamWithImageRotatedForExternalStorage();

                                using (var memoryStream = new MemoryStream())
                                {
                                    stream.CopyTo(memoryStream);

                                    PhotoByteArray = memoryStream.ToArray();
                                    file.Dispose();
                                    
                                }

                                // The capture time is the device's local clock at this point, not
                                // a value read from the photo.
                                DateTime? photoTakenDateTime = System.DateTime.Now;
                                // ProcessPhoto gets the bytes, the file path, the item id and the
                                // time. The images are then reloaded, and the media file is
                                // disposed only after its path has been used.
                                ProcessPhoto(PhotoByteArray, photo.Path, InspItemId, photoTakenDateTime);
                                GetImageByItemId(inventoryId, InspItemId);
                                photo.Dispose();
                            }
                        }
                    }
                    else
                    {
                        Common.DisplayInfoMessage(ResourceMessage.strPermissionDenied);
                    }
                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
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
