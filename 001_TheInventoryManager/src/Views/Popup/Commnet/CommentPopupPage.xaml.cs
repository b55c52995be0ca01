/*
 * Lets the user edit a free-text note in a popup. The constructor takes any existing text, and
 * OnAppearing puts it into txtNotes and loads the saved note texts from NoteService into
 * notesList. The user can add to the text by picking a saved note from a menu or a picker, or by
 * speech input. The user can also store the current text as a new saved note, which reloads
 * notesList. Closing through the tap label or OK pops every popup and raises isRefresh with an
 * EventPara holding the text, while the close and back buttons pop without raising it.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Extention;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using TheInventoryManager.Resource;
using System.Windows.Input;

namespace TheInventoryManager.Views.Popup.Commnet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Saved note texts offered by the comment menu; GetAllNotesName replaces this list rather
        /// than appending to it.
        /// </summary>
        List<string> notesList;
        /// <summary>
        /// Initial text from the caller; it is copied into the editor only when it is non-empty.
        /// </summary>
        string notesText;
        NoteService noteService = new NoteService();
        /// <summary>
        /// Raised with the page as sender and an EventPara carrying the edited text, so the opener
        /// can read the result.
        /// </summary>
        public event EventHandler isRefresh;
        public CommentPopupPage(string notesText)
        {
            InitializeComponent();
            notesList = new List<string>();
            this.notesText = notesText;

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs each time OnAppearing runs, so a non-empty initial text overwrites whatever the
            // editor held before.
            if (!string.IsNullOrEmpty(notesText))
            {
                txtNotes.Text = notesText;
            }
            GetAllNotesName();

            txtNotes.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
            txtNotes.Focused += TxtNotes_Focused;
        }

        private void TxtNotes_Focused(object sender, FocusEventArgs e)
        {
            txtNotes.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
        }

        /// <summary>
        /// Snaps the content to zero scale instantly, then grows it back to full size over 500 ms
        /// with a bounce.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                await this.Content.ScaleTo(0, 0, Easing.Linear);
                await this.Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Keeps only the NoteText of each stored note. An empty result gives a fresh empty list,
        /// and on an exception the previous list stays as it was.
        /// </summary>
        public void GetAllNotesName()
        {
            try
            {
                List<notes> notes = noteService.GetAllNotesName();
                if (notes.Count() > 0)
                {
                    notesList = notes.Select(x => x.NoteText).ToList();
                }
                else
                {
                    notesList = new List<string>();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Starts popping all popups without waiting, then reports the current text, which can be
        /// null here, unlike in btnOK_Clicked.
        /// </summary>
        void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupNavigation.Instance.PopAllAsync(true);
                isRefresh(this, new EventPara { NoteText = txtNotes.Text });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Plays a 100 ms grow-and-shrink press effect, then closes without raising isRefresh, so
        /// the caller never receives the edits.
        /// </summary>
        async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1.0, 100, Easing.Linear);
                PopupNavigation.Instance.PopAllAsync(true);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Returning false keeps the popup open when the area outside it is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
        /// <summary>
        /// Pops every popup on the stack, then falls back to the base back-button handling.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            PopupNavigation.Instance.PopAllAsync(true);
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Uses the same press effect as the close button, and turns null text into an empty string
        /// before reporting it, so the receiver always gets a string.
        /// </summary>
        async void btnOK_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnOK.ScaleTo(1.1, 100, Easing.Linear);
                await btnOK.ScaleTo(1.0, 100, Easing.Linear);
                PopupNavigation.Instance.PopAllAsync(true);
                isRefresh(this, new EventPara { NoteText = txtNotes.Text != null ? txtNotes.Text : string.Empty });
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// SelectedIndex -1 means nothing is picked, so that case is ignored. Otherwise the chosen
        /// entry is appended with a trailing newline, e.g. text "A" with "B" picked becomes "AB"
        /// followed by a newline.
        /// </summary>
        void drpCommnets_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (drpCommnets.SelectedIndex != -1)
                {
                    txtNotes.Text += drpCommnets.SelectedItem + Environment.NewLine;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// Empty or whitespace-only text is cleared and rejected, and text that isExistNote reports
        /// as stored is rejected. Any other text is saved with NoteID 0 and the list is reloaded so
        /// the menu shows it. A false save result shows no message at all.
        /// </summary>
        private void btnAddDictionary_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtNotes.Text) || string.IsNullOrWhiteSpace(txtNotes.Text))
                {
                    txtNotes.Text = string.Empty;
                    Common.DisplayInfoTopMessage(ResourceMessage.requiredNote);
                    return;
                }
                else if (noteService.isExistNote(txtNotes.Text))
                {
                    Common.DisplayInfoMessage(ResourceMessage.existNote);
                    return;
                }
                else
                {
                    notes notes = new notes
                    {
                        NoteID = 0,
                        NoteText = txtNotes.Text != null ? txtNotes.Text : string.Empty,

                    };
                    bool isSave = noteService.SaveCommentsNote(notes);
                    if (isSave)
                    {
                        Common.DisplaySuccessMessage(ResourceMessage.noteAdd, duration: 2);
                        GetAllNotesName();
                    }

                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        async void btnSpeech_Clicked(object sender, EventArgs e)
        {
            try
            {
                string speechText = string.Empty;
                await btnSpeech.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeech.ScaleTo(1.0, 100, Easing.Linear);
                // Non-iOS devices await the recogniser from the dependency service. iOS instead
                // pushes SpeakPopupPage and handles the text later in its event callback, after
                // this method has already returned.
                if (Device.OS != TargetPlatform.iOS)
                {
                    var voiceText = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    speechText = voiceText;
                    // Non-blank editor text gets the recognised words appended with no separator,
                    // e.g. "Box dented" plus "scratched" gives "Box dentedscratched". Blank or
                    // empty text is replaced outright.
                    if (!string.IsNullOrEmpty(@txtNotes.Text) && !string.IsNullOrWhiteSpace(txtNotes.Text))
                    {
                        @txtNotes.Text += speechText;
                    }
                    else
                    {
                        @txtNotes.Text = speechText;
                    }
                }
                else
                {
                    var speakPopupPage = new Speak.SpeakPopupPage();
                    PopupNavigation.PushAsync(speakPopupPage);
                    // The handler is attached after the push, and the speech popup passes the
                    // recognised text as the event sender.
                    speakPopupPage.isRefresh += (s, e1) =>
                    {
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(@txtNotes.Text) && !string.IsNullOrWhiteSpace(@txtNotes.Text))
                        {
                            @txtNotes.Text += speechText;
                        }
                        else
                        {
                            @txtNotes.Text = speechText;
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

        async void btnItemComment_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnItemComment.ScaleTo(1.1, 100, Easing.Linear);
                await btnItemComment.ScaleTo(1.0, 100, Easing.Linear);
                // Opens a menu built from the current notesList; its event passes the chosen text
                // as the sender.
                var commentPopupPage = new ActionSheetMenu.DictionaryMenuListPopupPage(notesList.ToArray(), ResourceMessage.selectComments, false);
                PopupNavigation.PushAsync(commentPopupPage);
                commentPopupPage.isRefresh += (se, ev) =>
                {

                    string itemName = (string)se;
                    // "Cancel" or null means nothing was chosen, so the text is left as it is.
                    // Existing text gets the item on a new line, e.g. "Lid" plus "Torn" gives
                    // "Lid", a newline and "Torn". An empty editor gets the item alone.
                    if (itemName != "Cancel" && itemName != null)
                    {
                        if (!string.IsNullOrEmpty(@txtNotes.Text))
                        {
                            @txtNotes.Text += itemName == "Cancel" ? @txtNotes.Text : Environment.NewLine + itemName;
                        }
                        else
                        {
                            @txtNotes.Text += itemName == "Cancel" ? @txtNotes.Text : itemName;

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
        /// Forces a blocking collection of every generation.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
