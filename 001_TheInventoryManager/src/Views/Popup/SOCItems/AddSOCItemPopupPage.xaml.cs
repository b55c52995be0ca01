/*
 * Drives a popup for adding or editing one SOC entry, an item text plus a comment, that belongs to
 * an inventory. The constructor stores the inventory and entry ids, and OnAppearing loads the item
 * and comment suggestion lists from SOCItemService; when the entry id is positive, it also fills
 * both fields from the stored record. The user can type, pick from a DictionaryMenuListPopupPage
 * or dictate, and Save then updates or inserts through the service. Closing, a successful save and
 * delete each close the popup through PopupService and raise isRefresh, so the opener can react.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.Speak;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace TheInventoryManager.Views.Popup.SOCItems
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddSOCItemPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Member variabale for service classes 
        /// </summary>
        SOCItemService sOCItemService = new SOCItemService();

        /// <summary>
        /// Private variable declaration
        /// </summary>
        int inventoryId;
        /// <summary>
        /// Id of the entry being edited; a value above zero selects edit mode, while zero or less
        /// means a new entry.
        /// </summary>
        int socDataId;
        /// <summary>
        /// Holds the record loaded for editing; it is replaced by the service result, which may be
        /// null, in which case the fields stay as they are.
        /// </summary>
        socdata sOCData;
        /// <summary>
        /// Suggestion lists shown by the item and comment pickers, loaded with type names "1" and
        /// "2" on each appearance.
        /// </summary>
        public List<string> socItemsName;
        public List<string> socComments;

        /// <summary>
        /// Raised after the popup closes; the sender is this page after close or save, and the
        /// string "Delete" after delete, so subscribers can tell the cases apart.
        /// </summary>
        public event EventHandler isRefresh;

        public AddSOCItemPopupPage(int inventoryId, int socDataId)
        {
            //Get all UI components
            InitializeComponent();
            this.inventoryId = inventoryId;
            this.socDataId = socDataId;
            sOCData = new socdata();
            socItemsName = new List<string>();
            socComments = new List<string>();
            // Delete only makes sense for an existing entry, so the button is enabled only in edit
            // mode.
            if (this.socDataId > 0)
            {
                btnDelete.IsEnabled = true;
            }
            else
            {
                btnDelete.IsEnabled = false;
            }
        }

        #region UI Events

        /// <summary>
        /// This event is raised when page is appearing
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Capitalize-sentence and suggestion flags are set here and again in the focus
            // handlers below, so both entries keep this keyboard whenever they are used.
            txtItem.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
            txtComments.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
            // Reloaded on every appearance, so each picker opened afterwards shows the current
            // service data.
            socItemsName = GetAllSocItemByTypeName("1");
            socComments = GetAllSocItemByTypeName("2");

            if (socDataId > 0)
            {
                // Loading happens after the suggestion lists so that an edit fills the text fields
                // last.
                GetSocDataById(inventoryId, socDataId);
            }
            txtItem.Focused += TxtItem_Focused;
            txtComments.Focused += TxtComments_Focused;
        }

        private void TxtComments_Focused(object sender, FocusEventArgs e)
        {
            txtComments.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
        }

        private void TxtItem_Focused(object sender, FocusEventArgs e)
        {
            txtItem.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
        }

     
        /// <summary>
        /// Scales the content to zero instantly, then bounces it back to full size over 500 ms;
        /// nothing in this page calls it, so the code that shows the popup starts it.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex) { FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString()); Common.DisplayErrorMessage(ex.Message); }
        }

        public void GetSocDataById(int inventoryId, int socId)
        {
            try
            {
                // Looks the record up by both inventory and entry id and copies its item and
                // comment into the entries only when a record is found.
                sOCData = sOCItemService.GetSocDataById(inventoryId, socId);
                if (sOCData != null)
                {
                    FillControls(sOCData);
                }
            }
            catch (Exception ex) { FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString()); Common.DisplayErrorMessage(ex.Message); }
        }

        public void FillControls(socdata sOCData)
        {
            try
            {
                txtItem.Text = sOCData.SOCitem;
                txtComments.Text = sOCData.SOCcomment;
            }
            catch (Exception ex) { FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString()); Common.DisplayErrorMessage(ex.Message); }
        }

        /// <summary>
        /// Returns the service list for the given type name, or null when the service throws, after
        /// logging and showing the error.
        /// </summary>
        public List<string> GetAllSocItemByTypeName(string typeName)
        {
            try
            {
                return sOCItemService.GetAllSocItemsByTypeName(typeName);
            }
            catch (Exception ex) { FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString()); Common.DisplayErrorMessage(ex.Message); return null; }
        }

        /// <summary>
        /// Keeps the popup open when the background is tapped
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        /// <summary>
        /// This will left on when back button pressed on Android
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
                // Notifies the opener with this page as sender so it can refresh its list after a
                // plain close.
                isRefresh(this, EventArgs.Empty);
            }
            catch (Exception ex) { FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString()); Common.DisplayErrorMessage(ex.Message); }
        }

        /// <summary>
        /// This will close popup when close imagebutton cliked
        /// </summary>
        async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);

                PopupService.ClosePopup();
                isRefresh(this, EventArgs.Empty);
            }
            catch (Exception e1) { Common.DisplayErrorMessage(e1.Message); }
        }

        async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.Linear);
                // IsNullOrWhiteSpace alone covers both checks; whitespace-only text is cleared to
                // empty before the required-item message is shown, and nothing is saved.
                if (string.IsNullOrEmpty(txtItem.Text) || string.IsNullOrWhiteSpace(txtItem.Text))
                {
                    txtItem.Text = string.Empty;
                    Common.DisplayTopErrorMessage(ResourceMessage.requireditemName);
                    return;
                }
                // The new position is one past the value the service returns for this inventory;
                // for example, a returned 4 gives ItemPosition 5. The same freshly computed
                // position is also sent on update.
                int Temp = Convert.ToInt32(sOCItemService.GetPositionByInvId(inventoryId));
                Temp++;
                socdata socDataToSave = new socdata()
                {
                    InventoryID = inventoryId,
                    ItemPosition = Temp,
                    SOCcomment = txtComments.Text != null ? txtComments.Text : string.Empty,
                    SOCitem = txtItem.Text
                };

                // Edit mode updates the existing row by its id; otherwise a new row is inserted.
                // On success the success message shows for 2 seconds, the popup closes and
                // isRefresh fires. If the service returns false, the popup stays open with no
                // message.
                if (socDataId > 0)
                {
                    if (sOCItemService.UpdateSocData(socDataToSave, socDataId))
                    {
                        Common.DisplaySuccessMessage(ResourceMessage.sOCUpdated, 2);
                        PopupService.ClosePopup();
                        isRefresh(this, EventArgs.Empty);
                    }
                }
                else
                {
                    if (sOCItemService.SaveSocData(socDataToSave))
                    {
                        Common.DisplaySuccessMessage(ResourceMessage.sOCSaved, 2);
                        PopupService.ClosePopup();
                        isRefresh(this, EventArgs.Empty);
                    }
                }

            }
            catch (Exception e1) { FileManager.SaveLog(Environment.NewLine + " [Error] " + e1.ToString()); Common.DisplayErrorMessage(e1.Message); }
        }

        async void btnItems_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnItems.ScaleTo(1.1, 100, Easing.Linear);
                await btnItems.ScaleTo(1, 100, Easing.Linear);

                // The picker gets a snapshot array of the current item names. Its isRefresh
                // handler receives the chosen text as sender.
                DictionaryMenuListPopupPage dictionaryMenuListPopup = new DictionaryMenuListPopupPage(socItemsName.ToArray(), ResourceMessage.selectItem, false);
                PopupNavigation.PushAsync(dictionaryMenuListPopup);
                // The handler is attached after PushAsync is started without awaiting, so it is in
                // place before the user can make a choice.
                dictionaryMenuListPopup.isRefresh += (se, ev) =>
                {
                    var ret = se as string;
                    if (ret != null)
                    {
                        // "Cancel" and a null sender leave the current text unchanged; any other
                        // string replaces it.
                        txtItem.Text = (ret == "Cancel") ? txtItem.Text : ret;

                    }
                };
            }
            catch (Exception ex) { FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString()); Common.DisplayErrorMessage(ex.Message); }
        }

        async void btnComments_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnComments.ScaleTo(1.1, 100, Easing.Linear);
                await btnComments.ScaleTo(1, 100, Easing.Linear);

                DictionaryMenuListPopupPage dictionaryMenuListPopup = new DictionaryMenuListPopupPage(socComments.ToArray(), ResourceMessage.selectComments, false);
                PopupNavigation.PushAsync(dictionaryMenuListPopup);
                dictionaryMenuListPopup.isRefresh += (se, ev) =>
                {
                    var ret = se as string;
                    if (ret != null)
                    {
                        // As with items, "Cancel" keeps the existing comment and any other picked
                        // string replaces it.
                        txtComments.Text = (ret == "Cancel") ? txtComments.Text : ret;

                    }
                };
            }
            catch (Exception ex) { FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString()); Common.DisplayErrorMessage(ex.Message); }
        }

        private void txtItem_Completed(object sender, EventArgs e)
        {
            try
            {
                // Pressing return in the item entry moves focus to the comment entry.
                txtComments.Focus();
            }
            catch (Exception ex) { FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString()); Common.DisplayErrorMessage(ex.Message); }
        }

        async void btnSpeech_Clicked(object sender, EventArgs e)
        {
            try
            {
                string speechText = string.Empty;

                await btnSpeech.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeech.ScaleTo(1, 100, Easing.Linear);

                // Non-iOS platforms await the platform speech recognizer directly. On iOS, a
                // SpeakPopupPage is shown instead and the text arrives later through its isRefresh
                // event.
                if (Device.OS != TargetPlatform.iOS)
                {
                    speechText = await DependencyService.Get<DependencyServices.ISpeechRecognition>().VoiceRecognize();
                    // When the entry already holds non-whitespace text, the recognized text is
                    // appended straight after it; otherwise the entry is replaced, which also
                    // discards whitespace-only content.
                    if (!string.IsNullOrEmpty(txtItem.Text) && !string.IsNullOrWhiteSpace(txtItem.Text))
                    {
                        txtItem.Text += speechText;
                        return;
                    }
                    txtItem.Text = speechText;
                }
                else
                {
                    SpeakPopupPage speak = new SpeakPopupPage();
                    PopupNavigation.PushAsync(speak);
                    speak.isRefresh += (s, e1) =>
                    {
                        // The recognized text comes in as the sender; a non-string sender turns
                        // into null, and null is then appended or assigned like any other result.
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtItem.Text) && !string.IsNullOrWhiteSpace(txtItem.Text))
                        {
                            txtItem.Text += speechText;
                            return;
                        }
                        txtItem.Text = speechText;
                    };
                }
            }
            catch (Exception ex) { FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString()); Common.DisplayErrorMessage(ex.Message); }
        }

        async void btnSpeechComment_Clicked(object sender, EventArgs e)
        {
            try
            {
                string speechText = string.Empty;

                await btnSpeechComment.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeechComment.ScaleTo(1, 100, Easing.Linear);

                // Same platform split and append-or-replace rule as item dictation, applied to the
                // comment entry.
                if (Device.OS != TargetPlatform.iOS)
                {
                    speechText = await DependencyService.Get<DependencyServices.ISpeechRecognition>().VoiceRecognize();
                    if (!string.IsNullOrEmpty(txtComments.Text) && !string.IsNullOrWhiteSpace(txtComments.Text))
                    {
                        txtComments.Text += speechText;
                        return;
                    }
                    txtComments.Text = speechText;
                }
                else
                {
                    SpeakPopupPage speak = new SpeakPopupPage();
                    PopupNavigation.PushAsync(speak);
                    speak.isRefresh += (s, e1) =>
                    {
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtComments.Text) && !string.IsNullOrWhiteSpace(txtComments.Text))
                        {
                            txtComments.Text += speechText;
                            return;
                        }
                        txtComments.Text = speechText;
                    };
                }
            }
            catch (Exception ex) { FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString()); Common.DisplayErrorMessage(ex.Message); }
        }

        /// <summary>
        /// This event is raised when delete button tapped
        /// </summary>
        void BtnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The button is disabled first so a second tap cannot raise the delete
                // notification again while the popup closes.
                btnDelete.IsEnabled = false;
                PopupService.ClosePopup();
                // No record is deleted here; the "Delete" sender hands the decision to whoever
                // subscribed to isRefresh.
                isRefresh("Delete", EventArgs.Empty);
            }
            catch (Exception ex) { FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString()); Common.DisplayErrorMessage(ex.Message); }
        }
        #endregion UI Events

        public void Dispose()
        {
            // Forces a blocking collection of every generation; this page's Dispose does no other
            // cleanup.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
