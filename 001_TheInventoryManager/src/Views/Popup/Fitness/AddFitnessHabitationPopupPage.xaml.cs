/*
 * Shows a popup that adds a new question to an inspection category, or edits an existing one when
 * the item id passed in is positive. In edit mode the stored header's name is loaded into the
 * question box when the page appears, and saving goes through an update call with the question and
 * comment text. In add mode saving writes a new header plus a comments row, both keyed to one more
 * than the report's highest item id. The question can be typed, picked from a search menu popup or
 * dictated. A successful save closes the popup and raises isRefresh so the opener can reload.
 */
using Rg.Plugins.Popup.Pages;
using System;
using TheInventoryManager.Domain;
using TheInventoryManager.Utility;
using TheInventoryManager.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Views.Popup.Speak;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Resource;
using System.Collections.Generic;

namespace TheInventoryManager.Views.Popup.Fitness
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddFitnessHabitationPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Raised after a successful save with this page as sender and empty args. It is invoked
        /// without a null check, so the opener must subscribe before the user can save.
        /// </summary>
        public event EventHandler isRefresh;
        int inventoryId;
        string categoryName;
        /// <summary>
        /// A positive value means edit mode for that stored item. Zero or less means a new question
        /// is being added.
        /// </summary>
        int itemId;
        /// <summary>
        /// One service instance serves both the edit-mode lookup and every save call below.
        /// </summary>
        SectionItemService sectionItemService = new SectionItemService();

        public AddFitnessHabitationPopupPage(int inventoryId, string categoryName, int itemId)
        {
            InitializeComponent();
            this.inventoryId = inventoryId;
            this.categoryName = categoryName;
            this.itemId = itemId;

            // The title follows the same positive-id test that picks update versus insert in
            // btnSave_Clicked.
            if (this.itemId > 0)
            {
                lblTitle.Text = "Edit Question";
            }
            else
            {
                lblTitle.Text = "Add Question";
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Only edit mode has a stored header to load; a new question starts with an empty box.
            if (itemId > 0)
            {
                //get all Inspection item header by itemId
                GetInspItemHeaderByItemId(inventoryId, itemId, categoryName);
            }
        }

        /// <summary>
        /// Looks up the header by report, item and category and copies its name into the question
        /// box. A missing match leaves the box unchanged, and failures are logged and shown rather
        /// than thrown.
        /// </summary>
        public void GetInspItemHeaderByItemId(int inventoryId, int itemId, string categoryName)
        {
            try
            {
                TheInventoryManager.Domain.Local.InspectionItemHeader getInspItemHeader = sectionItemService.GetInspItemHeaderByItemId(inventoryId, itemId, categoryName);
                if (getInspItemHeader != null)
                {
                    this.txtItem.Text = getInspItemHeader.ItemName;
                }
            }

            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #region Animation

        public async void AnnimationIn()
        {
            try
            {
                // Snaps the content to zero size instantly, then bounces it up to full size over
                // 500 ms.
                await Content.ScaleTo(0, (uint)0, Easing.Linear);
                await Content.ScaleTo(1, (uint)500, Easing.BounceOut);

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Returning false keeps the popup open when the dimmed background is tapped. Only the
        /// close controls, back and a successful save dismiss it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            // Hardware back keeps the base popup handling.
            return base.OnBackButtonPressed();
        }

        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A short scale pulse gives tap feedback before the popup is closed.
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.Linear);

                // Only null or empty text is rejected; a whitespace-only question passes this
                // check.
                if (string.IsNullOrEmpty(this.txtItem.Text))//question
                {
                    Common.DisplayErrorMessage(ResourceMessage.requiredQuestion);
                }
                else
                {
                    // Only the first entry's ItemPosition is read below. For example, if it holds
                    // 4 the new header gets position 5, and an empty list gives position 1.
                    List<TheInventoryManager.Domain.Local.InspectionItemHeader> InspItemHeaderCount = sectionItemService.GetLastInspItemHeader(inventoryId, categoryName);

                    //last item id
                    int? lastMaximumItemId = sectionItemService.GetLastItemId(inventoryId);
                    // A null last id fails the lifted comparison and counts as 0, as does 0
                    // itself. For example, a last id of 7 gives a new id of 8, and no id gives 1.
                    int? newItemId = (lastMaximumItemId > 0) ? lastMaximumItemId : 0;
                    newItemId += 1;

                    //save item in local storage InspItemHeader
                    TheInventoryManager.Domain.Local.InspectionItemHeader inspItemHeader = new TheInventoryManager.Domain.Local.InspectionItemHeader()
                    {
                        InspectionCategoryName = categoryName,
                        ItemName = this.txtItem.Text,
                        ItemID = newItemId,
                        FieldCount = 1,
                        InspectionCategoryID = 0,//New
                        InspectionSectionPosition = 0,
                        ItemPosition = (InspItemHeaderCount.Count > 0) ? InspItemHeaderCount[0].ItemPosition + 1 : 1,
                        ReportID = inventoryId,
                        TemplateTypeNumber = -1,//New
                    };

                    //save item in local storage InspItem
                    TheInventoryManager.Domain.Local.InspectionItem inspItem = new TheInventoryManager.Domain.Local.InspectionItem()
                    {
                        FieldAnswer = "",
                        FieldName = "Comments",
                        FieldType = 1,
                        ReportID = inventoryId,
                        ItemID = Convert.ToInt32(newItemId),
                    };

                    bool isInspItemHeaderSaved = false;
                    // Both objects above are built in either mode, but in edit mode neither is
                    // written. The update uses the original itemId, not newItemId.
                    if (itemId > 0)
                    {
                        isInspItemHeaderSaved = sectionItemService.UpdateItemHeader(inventoryId, itemId, this.txtItem.Text, this.txtComments.Text);
                    }
                    else
                    {
                        isInspItemHeaderSaved = sectionItemService.SaveInspItemHeader(inspItemHeader);
                    }
                    // The comments row is written only when adding, keyed to the newly computed
                    // id; when editing, the update above carries the comments. Success needs both the
                    // header and the comments row saved; if either reports false the popup stays
                    // open with an error.
                    bool isInspItemSaved = (itemId > 0) || sectionItemService.SaveInspItem(inspItem);

                    if (isInspItemHeaderSaved && isInspItemSaved)
                    {
                        Common.DisplaySuccessMessage(ResourceMessage.savedQuest, 2);
                        
                        // The close is requested before isRefresh is raised, so the opener's
                        // reload follows the dismissal request.
                        PopupService.ClosePopup();
                        isRefresh(this, EventArgs.Empty);
                    }
                    else
                    {
                        // Reached when either write reports false; the popup stays open so the
                        // user can retry.
                        Common.DisplayErrorMessage(ResourceMessage.doNotSaved);
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnItems_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The menu returns its choice as the sender of its isRefresh event. The handler is
                // attached right after the push call, which is not awaited.
                var page = new SearchReportMenuPopupPage(null, ResourceMessage.selectItem);
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(page, true);

                page.isRefresh += delegate (object se, EventArgs ev)
                {
                    // A cast rather than as, so a non-string sender throws inside the handler. A
                    // null sender is ignored, and the literal "Cancel" keeps the current question.
                    string type = (string)se;
                    if (type != null)
                    {
                        this.txtItem.Text = type.Equals("Cancel") ? this.txtItem.Text : type;
                    }
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void txtItemName_Completed(object sender, EventArgs e)
        {
            try
            {
                // Pressing return in the question box moves focus on to the comments box.
                this.txtComments.Focus();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void btnSpeech_Clicked(object sender, EventArgs e)
        {
            try
            {
                string speechText = string.Empty;

                await btnSpeech.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeech.ScaleTo(1, 100, Easing.Linear);

                // Non-iOS platforms dictate through the platform speech service and await the text
                // directly. iOS instead pushes SpeakPopupPage and receives the text through its
                // event.
                if (Device.OS != TargetPlatform.iOS)
                {
                    speechText = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    // The second check implies the first. Non-blank text gets the recognized text
                    // appended with no separator, so "Bench" plus "press" becomes "Benchpress".
                    // Empty or whitespace-only text is replaced.
                    if (!string.IsNullOrEmpty(this.txtItem.Text) && !string.IsNullOrWhiteSpace(this.txtItem.Text))
                    {
                        this.txtItem.Text += speechText;
                    }
                    else
                    {
                        this.txtItem.Text = speechText;
                    }
                }
                else
                {
                    var page = new SpeakPopupPage();
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(page, true);

                    page.isRefresh += delegate (object s, EventArgs e1)
                    {
                        // as yields null for a non-string sender. That appends nothing to
                        // non-blank text, or clears a blank box.
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(this.txtItem.Text) && !string.IsNullOrWhiteSpace(this.txtItem.Text))
                        {
                            this.txtItem.Text += speechText;
                        }
                        else
                        {
                            this.txtItem.Text = speechText;
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void btnSpeechComment_Clicked(object sender, EventArgs e)
        {
            try
            {
                string speechText = string.Empty;

                await btnSpeechComment.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeechComment.ScaleTo(1, 100, Easing.Linear);

                // Same flow as btnSpeech_Clicked but targets the comments box. The save only
                // passes comment text on in edit mode; a new question's comments row is written
                // with an empty answer.
                if (Device.OS != TargetPlatform.iOS)
                {
                    speechText = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    if (!string.IsNullOrEmpty(this.txtComments.Text) && !string.IsNullOrWhiteSpace(this.txtComments.Text))
                    {
                        this.txtComments.Text += speechText;

                    }
                    else
                    {
                        this.txtComments.Text = speechText;
                    }
                }
                else
                {
                    var page = new SpeakPopupPage();
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(page, true);

                    page.isRefresh += delegate (object s, EventArgs e1)
                    {
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(this.txtComments.Text) && !string.IsNullOrWhiteSpace(this.txtComments.Text))
                        {
                            this.txtComments.Text += speechText;
                        }
                        else
                        {
                            this.txtComments.Text = speechText;
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #region Memory Clear

        public void Dispose()
        {
            // Forces a full blocking garbage collection. It does not release fields or detach
            // event handlers itself.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        #endregion
    }
}
