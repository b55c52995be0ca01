/*
 * Copies every item header of one inspection category in a report into a new, user-named section,
 * with or without the recorded answers, from a popup page. The user types or dictates a name; Save
 * runs the copy on a BackgroundWorker, while pressing Enter in the entry runs the same copy
 * directly through CopySection. The worker passes its outcome to BackgroundWorker_ProgressChanged
 * as a numeric code: 1 shows the loading view, 2 is success, 5 is an empty name, 6 is a name
 * already in use and 7 is an exception. On success the popup closes and raises isRefresh. The
 * answer toggle keeps ImgCopyAns.IsChecked and isCheckAns in step, because each copy path reads a
 * different one.
 */
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

using TheInventoryManager.Utility;
using TheInventoryManager.Services;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Resource;
using Rg.Plugins.Popup.Services;
using System.Net.Http;
using HtmlAgilityPack;
using TheInventoryManager.Views.Popup.Speak;

namespace TheInventoryManager.Views.Popup.NewTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CopyCurrentSectionPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Raised with this page as sender after a successful copy, from either copy path, so the
        /// opening page can reload its sections.
        /// </summary>
        public event EventHandler isRefresh;
        SectionItemService sectionItemService = new SectionItemService();
        /// <summary>
        /// Created anew in each OnAppearing, so btnSave_Clicked always runs the worker made the
        /// last time the page appeared.
        /// </summary>
        BackgroundWorker backgroundWorker;
        /// <summary>
        /// Name of the source category whose headers are copied; also shown in the title.
        /// </summary>
        string categoryName;
        int inventoryId;
        /// <summary>
        /// Filled by the worker's catch with the full exception text for the log, and cleared after
        /// progress code 7 has shown it.
        /// </summary>
        public string exceptionResult = string.Empty;
        /// <summary>
        /// Short exception message for the error dialog; code 7 only logs and shows anything while
        /// this is non-empty.
        /// </summary>
        public string exceptionMessage = string.Empty;
        /// <summary>
        /// Mirror of the answer toggle; only CopySection reads it, while the worker reads
        /// ImgCopyAns.IsChecked directly.
        /// </summary>
        public bool isCheckAns = false;
        public CopyCurrentSectionPopupPage(int inventoryId, string categoryName)
        {
            InitializeComponent();
            this.categoryName = categoryName;
            this.inventoryId = inventoryId;
            // For example, a category "Kitchen" gives the title "Copy Current Section - Kitchen".
            lblTitle.Text = "Copy Current Section - " + this.categoryName;
            // Points the loading web view at its HTML page before the page is shown.
            BindGIF();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Turns on text suggestions so the section name can be typed with word prediction.
            txtSectionName.Keyboard = Keyboard.Create(KeyboardFlags.Suggestions);
            backgroundWorker = new BackgroundWorker();
            // Must be true, or the CancelAsync calls in the progress and completion handlers would
            // throw.
            backgroundWorker.WorkerSupportsCancellation = true;
            // Must be true, or every ReportProgress call in DoWork would throw, and the result
            // codes would never reach the page.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the area outside it is tapped, so it
            // closes only through the close controls or a successful copy.
            return false;
        }
        protected override bool OnBackButtonPressed()
        {
            // Keeps the base back-button behaviour; it is overridden here without changing it.
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Animations the In.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                // Collapses the content to zero size at once (duration 0), so the next step grows
                // it from nothing.
                await Content.ScaleTo(0, 0, Easing.Linear);
                // Grows the content back to full size over 500 ms with a bounce at the end.
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                //--Save Logs
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                //--Display alert dialog.
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Bnts the close_ clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Short press feedback: grows the button to 110% and back, 100 ms each, before the
                // popup closes.
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                //--Save Logs
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                //--Display alert dialog.
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Lbls the close popup_ tapped.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                //--Save Logs
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                //--Display alert dialog.
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Btns the copy ans_ tapped.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void btnCopyAns_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (ImgCopyAns.IsChecked)
                {
                    // Both the checkbox and the field are set in one statement, so the two copy
                    // paths always agree on whether answers are copied.
                    ImgCopyAns.IsChecked = isCheckAns = false;
                }
                else
                {
                    ImgCopyAns.IsChecked = isCheckAns = true;
                }
            }
            catch (Exception ex)
            {
                //--Save Logs
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                //--Display alert dialog.
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // If the worker is still busy from a previous tap, RunWorkerAsync throws, and the
                // catch below shows that message instead of starting a second copy.
                backgroundWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                //--Save Logs
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                //--Display alert dialog.
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        void BackgroundWorker_DoWork(System.Object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // A blank or whitespace-only name stops the copy with code 5, which clears the
                // entry and asks for a name.
                if (string.IsNullOrEmpty(txtSectionName.Text) || string.IsNullOrWhiteSpace(txtSectionName.Text))
                {
                    backgroundWorker.ReportProgress(5);
                    return;
                }
                else if (sectionItemService.GetInspItemBycategoryName(inventoryId,txtSectionName.Text))
                {
                    backgroundWorker.ReportProgress(6);
                    return;
                }
                else
                {
                    // Returns without copying if cancellation has already been requested on this
                    // worker.
                    if (backgroundWorker.CancellationPending == true)
                    {
                        return;
                    }
                    // Code 1 makes the loading grid visible while the copy runs.
                    backgroundWorker.ReportProgress(1);

                    // Source headers of the category being copied, one per item in that section.
                    List<Domain.Local.InspectionItemHeader> inspectionItemHeaders = sectionItemService.GetInspItemHeader(inventoryId, categoryName);
                    // Only this header's position is used; it is raised by one to place the new
                    // section after the current last one, e.g. last position 4 gives the copy
                    // position 5.
                    Domain.Local.InspectionItemHeader getLastInspItemHeader = sectionItemService.GetLastInspItemsHeaderByReportId(inventoryId);
                    getLastInspItemHeader.InspectionSectionPosition = getLastInspItemHeader.InspectionSectionPosition + 1;
                    for (int i = 0; i < inspectionItemHeaders.Count(); i++)
                    {
                        // Queried on every pass, after the previous copy's header has been saved,
                        // so each new header gets its own id; e.g. a last id of 20 gives the first
                        // copy ItemID 21.
                        int lastItemId = sectionItemService.GetLastItemId(inventoryId);
                        lastItemId = lastItemId + 1;

                        // The new header keeps the source item's type, category id, name,
                        // position, subtext and field count, but takes the new section name, the
                        // new section position and the new item id.
                        Domain.Local.InspectionItemHeader inspectionItemHeader = new Domain.Local.InspectionItemHeader
                        {
                            ReportID = inventoryId,
                            TemplateTypeNumber = inspectionItemHeaders[i].TemplateTypeNumber,
                            InspectionCategoryID = inspectionItemHeaders[i].InspectionCategoryID,
                            InspectionCategoryName = txtSectionName.Text,
                            InspectionSectionPosition = getLastInspItemHeader.InspectionSectionPosition,
                            ItemID = lastItemId,
                            ItemName = inspectionItemHeaders[i].ItemName,
                            ItemPosition = inspectionItemHeaders[i].ItemPosition,
                            SubText = inspectionItemHeaders[i].SubText,
                            FieldCount = inspectionItemHeaders[i].FieldCount
                        };

                        // Loads the source item's fields by the source header's ItemID, so fields
                        // are copied per item, not per category.
                        List<Domain.Local.InspectionItem> inspectionItems = sectionItemService.GetInspItemHeader(inventoryId, inspectionItemHeaders[i].ItemID);
                        if (inspectionItems.Count() > 0)
                        {
                            // Copies FieldCount fields from the loaded list, indexed in list
                            // order.
                            for (int j = 0; j < inspectionItemHeader.FieldCount; j++)
                            {
                                Domain.Local.InspectionItem inspectionItem = new Domain.Local.InspectionItem
                                {
                                    ReportID = inventoryId,
                                    ItemID = lastItemId,
                                    FieldName = inspectionItems[j].FieldName,
                                    FieldType = inspectionItems[j].FieldType,
                                    FieldOptions = inspectionItems[j].FieldOptions,
                                    FieldAnswer = ImgCopyAns.IsChecked ? inspectionItems[j].FieldAnswer : ""
                                };
                                // Each field row is saved under the new ItemID before its header
                                // is saved below.
                                sectionItemService.SaveInspItem(inspectionItem);
                            }
                        }
                        // A header is saved even when its source item has no field rows.
                        sectionItemService.SaveInspItemHeader(inspectionItemHeader);
                    }
                    // Code 2 hides the loading grid, closes the popup and raises isRefresh.
                    backgroundWorker.ReportProgress(2);
                }
            }
            catch (Exception ex)
            {
                // Reported before the two fields are filled, so code 7's handling depends on
                // exceptionMessage being set by the time it runs.
                backgroundWorker.ReportProgress(7);
                exceptionResult = ex.ToString();
                exceptionMessage = ex.Message;
            }
        }

        void BackgroundWorker_ProgressChanged(System.Object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            try
            {
                // Each case matches one code sent by BackgroundWorker_DoWork; other values are
                // ignored.
                if (e.ProgressPercentage == 1)
                {
                    grdContent.IsVisible = true;
                }
                else if (e.ProgressPercentage == 2)
                {
                    grdContent.IsVisible = false;
                    PopupService.ClosePopup();
                    // Invoked directly, so a subscriber to isRefresh is expected by the time a
                    // copy succeeds.
                    isRefresh(this, EventArgs.Empty);
                }
                else if (e.ProgressPercentage == 5)
                {
                    // Requests cancellation of the finished run; the entry is cleared so only
                    // whitespace is not left behind.
                    backgroundWorker.CancelAsync();
                    txtSectionName.Text = string.Empty;
                    Common.DisplayInfoTopMessage(ResourceMessage.requiredSectionName);
                }
                else if (e.ProgressPercentage == 6)
                {
                    backgroundWorker.CancelAsync();
                    Common.DisplayInfoTopMessage(ResourceMessage.existsectionName);
                }
                else if (e.ProgressPercentage == 7)
                {
                    backgroundWorker.CancelAsync();
                    grdContent.IsVisible = false;
                    if (!string.IsNullOrEmpty(exceptionMessage))
                    {
                        // Closes every open popup before logging and showing the error, so the
                        // dialog is not left behind a popup.
                        if (PopupNavigation.PopupStack.Count > 0)
                        {
                            PopupNavigation.PopAllAsync(true);
                        }
                        //--Save Logs
                        FileManager.SaveLog(Environment.NewLine + " [Error] " + exceptionResult);
                        Common.DisplayErrorMessage(exceptionMessage);
                        // Clearing both fields means a later code 7 with no new message shows
                        // nothing.
                        exceptionMessage = string.Empty;
                        exceptionResult = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                //--Save Logs
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                //--Display alert dialog.
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Requests cancellation once the run has ended, so a leftover request carries no
                // state into the next run.
                backgroundWorker.CancelAsync();
            }
            catch (Exception ex)
            {
                //--Save Logs
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                //--Display alert dialog.
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        void TxtSectionName_Completed(object sender, EventArgs e)
        {
            try
            {
                // Pressing Enter runs the copy directly on this thread instead of through the
                // worker and its progress codes.
                CopySection();
            }
            catch (Exception ex)
            {
                //--Save Logs
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                //--Display alert dialog.
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Same checks and copy steps as BackgroundWorker_DoWork, but messages are shown directly
        /// instead of through progress codes, and answers follow isCheckAns.
        /// </summary>
        public void CopySection()
        {
            try
            {
                if (string.IsNullOrEmpty(txtSectionName.Text) || string.IsNullOrWhiteSpace(txtSectionName.Text))
                {
                    // Clears whitespace-only input so the entry shows empty next to the
                    // required-name message.
                    txtSectionName.Text = string.Empty;
                    Common.DisplayInfoTopMessage(ResourceMessage.requiredSectionName);
                    return;
                }
                else if (sectionItemService.GetInspItemBycategoryName(inventoryId, txtSectionName.Text))
                {
                    Common.DisplayInfoTopMessage(ResourceMessage.existsectionName);
                    return;
                }
                else
                {
                    List<Domain.Local.InspectionItemHeader> inspectionItemHeaders = sectionItemService.GetInspItemHeader(inventoryId, categoryName);
                    Domain.Local.InspectionItemHeader getLastInspItemHeader = sectionItemService.GetLastInspItemsHeaderByReportId(inventoryId);
                    // The new section goes one place after the report's current last section.
                    getLastInspItemHeader.InspectionSectionPosition = getLastInspItemHeader.InspectionSectionPosition + 1;
                    for (int i = 0; i < inspectionItemHeaders.Count(); i++)
                    {
                        // A fresh last id on each pass, so each copied header gets the next free
                        // ItemID.
                        int lastItemId = sectionItemService.GetLastItemId(inventoryId);
                        lastItemId = lastItemId + 1;

                        Domain.Local.InspectionItemHeader inspectionItemHeader = new Domain.Local.InspectionItemHeader
                        {
                            ReportID = inventoryId,
                            TemplateTypeNumber = inspectionItemHeaders[i].TemplateTypeNumber,
                            InspectionCategoryID = inspectionItemHeaders[i].InspectionCategoryID,
                            InspectionCategoryName = txtSectionName.Text,
                            InspectionSectionPosition = getLastInspItemHeader.InspectionSectionPosition,
                            ItemID = lastItemId,
                            ItemName = inspectionItemHeaders[i].ItemName,
                            ItemPosition = inspectionItemHeaders[i].ItemPosition,
                            SubText = inspectionItemHeaders[i].SubText,
                            FieldCount = inspectionItemHeaders[i].FieldCount
                        };

                        List<Domain.Local.InspectionItem> inspectionItems = sectionItemService.GetInspItemHeader(inventoryId, inspectionItemHeaders[i].ItemID);
                        if (inspectionItems.Count() > 0)
                        {
                            for (int j = 0; j < inspectionItemHeader.FieldCount; j++)
                            {
                                Domain.Local.InspectionItem inspectionItem = new Domain.Local.InspectionItem
                                {
                                    ReportID = inventoryId,
                                    ItemID = lastItemId,
                                    FieldName = inspectionItems[j].FieldName,
                                    FieldType = inspectionItems[j].FieldType,
                                    FieldOptions = inspectionItems[j].FieldOptions,
                                    FieldAnswer = isCheckAns ? inspectionItems[j].FieldAnswer : ""
                                };
                                sectionItemService.SaveInspItem(inspectionItem);
                            }
                        }
                        sectionItemService.SaveInspItemHeader(inspectionItemHeader);
                    }
                    // The popup closes and isRefresh is raised only after every header and its
                    // fields have been saved.
                    PopupService.ClosePopup();
                    isRefresh(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                //--Save Logs
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                //--Display alert dialog.
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        async void btnSpeech_Clicked(object sender, EventArgs e)
        {
            string speechText;
            try
            {
                speechText = string.Empty;
                // Same 110% press pulse as the close button.
                await btnSpeech.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeech.ScaleTo(1, 100, Easing.Linear);

                // Non-iOS platforms use the ISpeechRecognition dependency service directly; iOS
                // opens a separate speech popup instead.
                if (Device.OS != TargetPlatform.iOS)
                {
                    // Awaits the recognized text from the platform service registered for
                    // ISpeechRecognition.
                    string result = await DependencyService.Get<ISpeechRecognition>(DependencyFetchTarget.GlobalInstance).VoiceRecognize();
                    speechText = result;

                    //--Speech to Text
                    if (!string.IsNullOrEmpty(txtSectionName.Text) && !string.IsNullOrWhiteSpace(txtSectionName.Text))
                    {
                        // Appends to existing text with a separating space, e.g. "Bedroom" plus
                        // "two" gives "Bedroom two".
                        txtSectionName.Text += " " + speechText;
                    }
                    else
                    {
                        txtSectionName.Text = speechText;
                    }
                }
                else
                {

                    SpeakPopupPage speakPopupPage = new SpeakPopupPage();
                    // The speech popup is shown first, and the entry is updated later from its
                    // isRefresh event.
                    PopupNavigation.PushAsync(speakPopupPage, true);
                    speakPopupPage.isRefresh += (object s, EventArgs e1) =>
                    {
                        // The speech popup passes the recognized text as the event sender, so it
                        // is read back with a string cast.
                        speechText = s as string;
                        //--Speech to Text
                        if (!string.IsNullOrEmpty(txtSectionName.Text) && !string.IsNullOrWhiteSpace(txtSectionName.Text))
                        {
                            txtSectionName.Text += " " + speechText;
                        }
                        else
                        {
                            txtSectionName.Text = speechText;
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                //--Save Logs
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                //--Display alert dialog.
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        public void BindGIF()
        {
            try
            {
                string resource = "";
                if (Device.OS == TargetPlatform.Android)
                {
                    resource = "file:///android_asset/";
                }
                else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                {
                    // Windows platforms reach packaged content through the ms-appx-web scheme.
                    resource = "ms-appx-web:///";
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    // iOS uses the resource path stored on App; any other platform leaves the base
                    // empty, giving the relative URL "load.html".
                    resource = App.iOSResourcePath;
                }
                // The loading animation is an HTML page shown in the web view, which the grid
                // toggled by progress code 1 displays.
                loading.Source = new UrlWebViewSource
                {
                    Url = System.IO.Path.Combine(resource, "load.html")
                };
            }
            catch (Exception ex)
            {
                //--Save Logs
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                //--Display alert dialog.
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        public void Dispose()
        {
            // Forces a blocking collection of all generations; no fields of this page are released
            // here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
