/*
 * Popup that edits the note text of one maintenance action, then saves, updates or deletes it
 * through the action service and raises isRefresh so the opener can reload. The constructor stores
 * the passed action and loads the phrase list once, and OnAppearing copies the action's comments
 * into the notes box. Notes can be built by typing, by picking stored phrases from a menu popup,
 * or by speech input, and the current text can be added to the phrase dictionary. Most handlers
 * catch exceptions, write them to the file log and show the message instead of rethrowing.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.Speak;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.CleaningAndMaintenance
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaintenancePopupPage : Rg.Plugins.Popup.Pages.PopupPage, IDisposable
    {
        #region Private Member
        DictionaryService disctionaryService;
        ActionService actionService;
        /// <summary>
        /// Phrase texts offered by the phrase picker; filled by GetAllDictionaryItems and reloaded
        /// after a new phrase is saved.
        /// </summary>
        IList<string> itemDescription;
        /// <summary>
        /// The action being edited; its ActionsID decides whether Save updates an existing row or
        /// inserts a new one.
        /// </summary>
        Actions mActions;
        #endregion

        /// <summary>
        /// Raised with this page as sender after the close controls, a successful save or a remove,
        /// so the opener can refresh.
        /// </summary>
        public event EventHandler isRefresh;

        #region Constructor
        public MaintenancePopupPage(Actions mActions)
        {
            InitializeComponent();

            this.mActions = mActions;
            disctionaryService = new DictionaryService();
            actionService = new ActionService();
            // Loaded in the constructor, so the phrase list is read once per popup instance and
            // only reloaded after adding a phrase.
            GetAllDictionaryItems();
        }
        #endregion

        #region Method
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Sets sentence capitalisation when the page appears; TxtNotes_Focused applies it
            // again whenever the box gains focus.
            txtNotes.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence);
            txtNotes.Focused += TxtNotes_Focused;
            // Copies the stored comments of the action into the notes box, replacing whatever text
            // it held.
            BindItems(mActions);
        }

        private void TxtNotes_Focused(object sender, FocusEventArgs e)
        {
            txtNotes.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence);
        }

        public void BindItems(Actions mActions)
        {
            try
            {
                txtNotes.Text = mActions.Comments;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public async void AnnimationIn()
        {
            try
            {
                // Collapses the content to zero scale instantly, then bounces it up to full size
                // over 500 ms.
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void GetAllDictionaryItems()
        {
            try
            {
                // Fetches dictionary entries with the fixed argument 1 and keeps only their text.
                var dic = disctionaryService.GetAllBasicDictionary(1);
                if (dic.Count > 0)
                {
                    itemDescription = dic.Select(x => x.DictionaryText).ToList();
                }
                else
                {
                    // An empty list keeps the picker able to open with no entries when the
                    // dictionary has none.
                    itemDescription = new List<string>();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Pops every popup on the stack, not only this one, and then notifies the opener.
                PopupNavigation.Instance.PopAllAsync();
                isRefresh(this, EventArgs.Empty);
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
                // Grows the button to 110% and back, 100 ms each way, as tap feedback before
                // acting; the other button handlers open the same way.
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);
                PopupNavigation.Instance.PopAllAsync();
                isRefresh(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps taps outside the popup from closing it, so the page closes
            // only through its controls or the back button.
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            // Back also closes all popups but, unlike the close controls, raises no isRefresh.
            PopupNavigation.Instance.PopAllAsync();
            return base.OnBackButtonPressed();
        }

        private async void btnAddDictionary_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnAddItems.ScaleTo(1.1, 100, Easing.Linear);
                await btnAddItems.ScaleTo(1, 100, Easing.Linear);

                // Empty or whitespace-only text is cleared and rejected with an error message
                // before any dictionary lookup.
                if (string.IsNullOrEmpty(txtNotes.Text) || string.IsNullOrWhiteSpace(txtNotes.Text))
                {
                    txtNotes.Text = string.Empty;
                    Common.DisplayErrorMessage(ResourceMessage.requireditemName);
                    return;
                }

                // Stops with an info message if the text already exists for the maintenance
                // schedule type; for an int-backed enum GetHashCode returns its underlying value,
                // used here as the type code.
                if (disctionaryService.isExistBasicDictionary(txtNotes.Text, BasicDictionaryType.MaintenanceSchedule.GetHashCode()))
                {
                    Common.DisplayInfoMessage(ResourceMessage.itemExist);
                    return;
                }
                // ID 0 marks a new dictionary row, and the text is trimmed before it is stored.
                var newDic = new BasicDictionary()
                {
                    DictionaryText = txtNotes.Text.Trim(),
                    BasicDictionaryID = 0,
                    DictionaryType = BasicDictionaryType.MaintenanceSchedule.GetHashCode()
                };
                if (disctionaryService.SaveBasicDisc(newDic))
                {
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved, 2);
                    // Reloads the phrase list so the new entry shows the next time the picker
                    // opens.
                    GetAllDictionaryItems();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        private async void btnItemDesc_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnItemDesc.ScaleTo(1.1, 100, Easing.Linear);
                await btnItemDesc.ScaleTo(1, 100, Easing.Linear);

                // Opens the phrase picker over this popup with the cached phrases as an array.
                var mInventoryDictionaryMenuPopupPage = new DictionaryMenuListPopupPage(itemDescription.ToArray(), ResourceMessage.selectNote, false);
                PopupNavigation.PushAsync(mInventoryDictionaryMenuPopupPage);
                // The picker passes the chosen phrase as sender; null or "Cancel" leaves the notes
                // unchanged.
                mInventoryDictionaryMenuPopupPage.isRefresh += (se, ev) =>
                {
                    var mValue = se as string;
                    if (mValue != "Cancel" && mValue != null)
                    {
                        // Existing notes get the phrase on a new line; for example "Check belt"
                        // plus "Oil chain" gives "Check belt" followed by "Oil chain" on the next
                        // line.
                        if (!string.IsNullOrEmpty(txtNotes.Text))
                        {
                            // Adding Enter key for each entry
                            txtNotes.Text += mValue == "Cancel" ? txtNotes.Text : Environment.NewLine + mValue;
                        }
                        else
                        {
                            // An empty box takes the phrase as is, with no leading line break.
                            txtNotes.Text += mValue == "Cancel" ? txtNotes.Text : mValue;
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

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.Linear);

                // Blank or whitespace-only notes are cleared and the save is refused with an info
                // message.
                if (string.IsNullOrWhiteSpace(txtNotes.Text) || string.IsNullOrEmpty(txtNotes.Text))
                {
                    txtNotes.Text = string.Empty;
                    Common.DisplayInfoMessage(ResourceMessage.requireditemName);
                    return;
                }

                // Builds a new record that keeps the original ID, inventory and item links, takes
                // the current notes and sets ActionType to the maintenance schedule code.
                var mActionsLocal = new Actions()
                {
                    ActionsID = mActions.ActionsID,
                    Comments = txtNotes.Text,
                    ActionType = BasicDictionaryType.MaintenanceSchedule.GetHashCode(),
                    InventoryID = mActions.InventoryID,
                    ItemID = mActions.ItemID
                };

                var isSuccess = false;
                // An ID above zero means the row already exists and is updated; zero or less
                // inserts a new one.
                if (mActions.ActionsID > 0)
                {
                    // Update
                    isSuccess = actionService.UpdateAction(mActionsLocal);
                }
                else
                {
                    // Save
                    isSuccess = actionService.InsertAction(mActionsLocal);
                }

                // On failure the popup stays open and no message is shown, so the edited text is
                // kept.
                if (isSuccess)
                {
                    PopupService.ClosePopup();
                    isRefresh(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private async void bntRemove_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnRemove.ScaleTo(1.1, 100, Easing.Linear);
                await btnRemove.ScaleTo(1, 100, Easing.Linear);
                // Deletes by the current ID without confirmation and without checking the result,
                // then closes and notifies the opener.
                actionService.deleteActionsById(mActions.ActionsID);
                PopupService.ClosePopup();
                isRefresh(this, EventArgs.Empty);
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
                // Platforms other than iOS await the speech-recognition dependency service
                // directly; iOS opens SpeakPopupPage and gets the text through its event.
                if (Device.OS != TargetPlatform.iOS)
                {
                    string mMessage = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    speechText = mMessage;
                    if (!string.IsNullOrEmpty(txtNotes.Text) && !string.IsNullOrWhiteSpace(txtNotes.Text))
                    {
                        // Recognised text is appended directly to existing notes with no space or
                        // line break between them.
                        txtNotes.Text += speechText;
                    }
                    else
                    {
                        txtNotes.Text = speechText;
                    }
                }
                else
                {
                    var mSpeakPopupPage = new SpeakPopupPage();
                    PopupNavigation.PushAsync(mSpeakPopupPage);
                    mSpeakPopupPage.isRefresh += (s, e1) =>
                    {
                        // The speak page passes the recognised text as sender, which is then
                        // appended or set like the non-iOS path.
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtNotes.Text) && !string.IsNullOrWhiteSpace(txtNotes.Text))
                        {
                            txtNotes.Text += speechText;
                        }
                        else
                        {
                            txtNotes.Text = speechText;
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
        #endregion

        #region Test Case method
        public void Dispose()
        {
            // Forces a blocking garbage collection of all generations; no fields or event handlers
            // of this page are released here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        #endregion
    }
}
