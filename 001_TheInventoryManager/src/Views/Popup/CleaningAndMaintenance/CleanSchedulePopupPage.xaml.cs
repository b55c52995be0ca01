/*
 * A popup page for editing the note text of one cleaning-schedule action. The constructor loads
 * saved dictionary phrases into itemDescription, and OnAppearing copies the record's comments into
 * the notes editor. The user can add to the note by picking saved phrases or by dictating, and can
 * save typed text as a new phrase. Save inserts or updates the record and remove deletes it; both
 * then close every popup and raise isRefresh with EventArgs.Empty. The close buttons instead raise
 * isRefresh with an EventPara that carries the current note text, and most handlers log errors
 * through FileManager and show the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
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
    public partial class CleanSchedulePopupPage : Rg.Plugins.Popup.Pages.PopupPage, IDisposable
    {
        /// <summary>
        /// Used to load the phrase list, check new phrases for duplicates and save them.
        /// </summary>
        private DictionaryService disctionaryService;
        private ActionService actionService;
        /// <summary>
        /// The phrase texts offered by the picker. If the load throws, this stays null, and the
        /// picker handler's ToArray call throws into that handler's catch.
        /// </summary>
        private List<string> itemDescription;
        /// <summary>
        /// The record being edited. Its ActionsID decides between insert and update, and it
        /// supplies InventoryID and ItemID to the saved record.
        /// </summary>
        private Actions mActions;
        /// <summary>
        /// Invoked with no null check, so the opener must subscribe before the user can close, save
        /// or remove. Otherwise the exception is caught and logged by that handler.
        /// </summary>
        public event EventHandler isRefresh;
        public CleanSchedulePopupPage(Actions mActions)
        {
            InitializeComponent();
            this.mActions = mActions;
            disctionaryService = new DictionaryService();
            actionService = new ActionService();
            // The list is loaded once here and loaded again only after a new phrase is saved.
            GetAllDictionaryItems();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            txtNotes.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
            // Subscribed on every appearance, so each repeat appearance adds one more handler.
            // Each handler sets the same keyboard.
            txtNotes.Focused += TxtNotes_Focused;
            // Binds from the stored field, not from a new argument.
            BindItems(mActions);
        }

        private void TxtNotes_Focused(object sender, FocusEventArgs e)
        {
            txtNotes.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
        }

        public void BindItems(Actions mActions)
        {
            try
            {
                txtNotes.Text = mActions.Comments;
            }
            catch (Exception err)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + err.ToString());
                Common.DisplayErrorMessage(err.Message);
            }
        }

        public async void AnnimationIn()
        {
            try
            {
                // A duration of 0 snaps the content to zero size at once, so the 500 ms bounce
                // always starts from nothing.
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        public void GetAllDictionaryItems()
        {
            try
            {
                List<BasicDictionary> list = disctionaryService.GetAllBasicDictionary(0);
                if (list.Count > 0)
                {
                    // Only the display texts are kept. An empty result gives an empty list rather
                    // than null, so the picker still opens.
                    itemDescription = list.Select(x => x.DictionaryText).ToList();
                }
                else
                {
                    itemDescription = new List<string>();
                }
            }
            catch (Exception err)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + err.ToString());
                Common.DisplayErrorMessage(err.Message);
            }
        }

        #region touch events
        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                // PopAllAsync is not awaited and clears the whole popup stack, not only this page,
                // so isRefresh fires while popups may still be closing.
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
                // Hands the unsaved note text to the caller through EventPara.NoteText.
                isRefresh(this, new EventPara { NoteText = txtNotes.Text });
            }
            catch (Exception err)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + err.ToString());
                Common.DisplayErrorMessage(err.Message);
            }
        }

        private async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);

                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
                isRefresh(this, new EventPara { NoteText = txtNotes.Text });
            }
            catch (Exception err)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + err.ToString());
                Common.DisplayErrorMessage(err.Message);
            }
        }

        /// <summary>
        /// Returning false keeps the popup open when the area outside it is tapped, so only its
        /// buttons or the back button close it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            // Closes all popups without raising isRefresh, so the caller gets no note text on this
            // path.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
            return base.OnBackButtonPressed();
        }

        private async void btnAddDictionary_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnAddItems.ScaleTo(1.1, 100, Easing.Linear);
                await btnAddItems.ScaleTo(1, 100, Easing.Linear);
                // IsNullOrWhiteSpace already covers the empty case. Whitespace-only input is
                // cleared before the message shows.
                if (string.IsNullOrEmpty(txtNotes.Text) || string.IsNullOrWhiteSpace(txtNotes.Text))
                {
                    txtNotes.Text = string.Empty;
                    Common.DisplayErrorMessage(ResourceMessage.requireditemName);
                    return;
                }
                // An enum's GetHashCode returns its underlying value, so this checks under the
                // same integer type stored in DictionaryType below.
                if (disctionaryService.isExistBasicDictionary(txtNotes.Text, BasicDictionaryType.CleaningSchedule.GetHashCode()))
                {
                    Common.DisplayInfoMessage(ResourceMessage.itemExist);
                    return;
                }
                BasicDictionary basicDictionary = new BasicDictionary
                {
                    DictionaryText = txtNotes.Text.Trim(),
                    BasicDictionaryID = 0,
                    DictionaryType = BasicDictionaryType.CleaningSchedule.GetHashCode()
                };
                if (disctionaryService.SaveBasicDisc(basicDictionary))
                {
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved, 2);
                    // Reloads so the phrase picker includes the new entry.
                    GetAllDictionaryItems();
                }
            }
            catch (Exception err)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + err.ToString());
                Common.DisplayErrorMessage(err.Message);
            }
        }

        private async void btnItemDesc_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnItemDesc.ScaleTo(1.1, 100, Easing.Linear);
                await btnItemDesc.ScaleTo(1, 100, Easing.Linear);

                // The picker's choice arrives later through its isRefresh event as the sender
                // string. The handler is attached after the push.
                var page = new DictionaryMenuListPopupPage(itemDescription.ToArray(),ResourceMessage.selectComments,false);
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(page);
                page.isRefresh += (se, ev) =>
                {
                    string result = se as string;
                    // "Cancel" and null are ignored. Any other choice goes after a newline when
                    // the editor has text, so "Wipe shelves" plus "Check dates" gives "Wipe
                    // shelves", newline, "Check dates".
                    if (result != "Cancel" && result != null)
                    {
                        if (!string.IsNullOrEmpty(txtNotes.Text))
                        {
                            txtNotes.Text += result == "Cancel" ? txtNotes.Text : Environment.NewLine + result;
                        }
                        else
                        {
                            txtNotes.Text += result == "Cancel" ? txtNotes.Text : result;
                        }
                    }
                };
            }
            catch (Exception err)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + err.ToString());
                Common.DisplayErrorMessage(err.Message);
            }
        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.Linear);
                // Same validation as adding a phrase, but shown as an info message.
                // Whitespace-only notes are cleared and not saved.
                if (string.IsNullOrWhiteSpace(txtNotes.Text) || string.IsNullOrEmpty(txtNotes.Text))
                {
                    txtNotes.Text = string.Empty;
                    Common.DisplayInfoMessage(ResourceMessage.requireditemName);
                    return;
                }

                // A fresh record is built, so only these five fields reach the service, with
                // ActionType fixed to the cleaning-schedule value.
                Actions actions = new Actions()
                {
                    ActionsID = mActions.ActionsID,
                    Comments = txtNotes.Text,
                    ActionType = (int)BasicDictionaryType.CleaningSchedule,
                    InventoryID = mActions.InventoryID,
                    ItemID = mActions.ItemID
                };

                bool result = false;
                // A positive ID means a stored record that gets updated. Zero or a negative ID
                // inserts a new one.
                if (mActions.ActionsID > 0)
                {
                    result = actionService.UpdateAction(actions);
                }
                else
                {
                    result = actionService.InsertAction(actions);
                }
                // On a false result the popup stays open and no message is shown.
                if (result)
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
                    // EventArgs.Empty is used here, while the close handlers pass EventPara, so a
                    // subscriber can tell a save or removal from a plain close.
                    isRefresh(this, EventArgs.Empty);
                }
            }
            catch (Exception err)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + err.ToString());
                Common.DisplayErrorMessage(err.Message);
            }
        }

        private async void bntRemove_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnRemove.ScaleTo(1.1, 100, Easing.Linear);
                await btnRemove.ScaleTo(1, 100, Easing.Linear);
                // Deletes by the record's ID even when it is 0. The popup closes and isRefresh
                // fires whatever the delete reports.
                actionService.deleteActionsById(mActions.ActionsID);
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
                isRefresh(this, EventArgs.Empty);
            }
            catch (Exception err)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + err.ToString());
                Common.DisplayErrorMessage(err.Message);
            }
        }

        private async void btnSpeech_Clicked(object sender, EventArgs e)
        {
            string speechText;
            try
            {
                speechText = string.Empty;
                await btnSpeech.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeech.ScaleTo(1, 100, Easing.Linear);
                // On platforms other than iOS, the platform speech service is awaited in place. On
                // iOS, a SpeakPopupPage returns the text later through its event.
                if (Device.OS != TargetPlatform.iOS)
                {
                    var convertTask = DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    string text = await convertTask;
                    speechText = text;
                    // Dictated text is appended with no separator, so "Hello" then "world" gives
                    // "Helloworld". An empty or whitespace-only editor is replaced.
                    if (!string.IsNullOrEmpty(txtNotes.Text) && !string.IsNullOrWhiteSpace(txtNotes.Text))
                        txtNotes.Text += speechText;
                    else
                        txtNotes.Text = speechText;
                }
                else
                {
                    var page = new SpeakPopupPage();
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(page);
                    page.isRefresh += (s, e1) =>
                    {
                        // The sender is cast to string. A non-string sender gives null, which
                        // leaves existing text unchanged or sets an empty editor to null.
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtNotes.Text) && !string.IsNullOrWhiteSpace(txtNotes.Text))
                            txtNotes.Text += speechText;
                        else
                            txtNotes.Text = speechText;
                    };
                }
            }
            catch (Exception err)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + err.ToString());
                Common.DisplayErrorMessage(err.Message);
            }
        }
        #endregion

        public void Dispose()
        {
            // Forces a blocking collection of every generation. No resource held by the page is
            // released here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
