/*
 * A popup for editing the free-text answer of one inspection item and saving it back through
 * SectionItemService. When the page appears it loads the dictionary phrases for its type, sorted
 * by text. It also loads the stored item, which fills the answer box and sets the id and field
 * type that the save later sends back. The answer can be typed, picked from the phrase list, or
 * dictated. Typed text can also be added to the dictionary, which reloads the list. A successful
 * save closes every popup and raises isRefresh so the opener can reload.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Resource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Views.Popup.Speak;
using TheInventoryManager.Views.Popup.QuidanceNote;

namespace TheInventoryManager.Views.Popup.Fitness
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditFitnessHabitationPopupPage : PopupPage, IDisposable
	{
        #region Private Field

        private int inventoryId;
        private int itemId;
        private int fieldType;
        /// <summary>
        /// Taken from the loaded item and passed unchanged to UpdateInspItems; it stays 0 when no
        /// stored item is found, as does fieldType.
        /// </summary>
        private int id;
        private String question;
        private int dictionaryType;
        
        private SectionItemService sectionItemService = new SectionItemService();
        private DictionaryService dictionaryService = new DictionaryService();
        /// <summary>
        /// Starts as an empty InspectionItem and is replaced only when a stored item is found, so
        /// btnInfo_Tapped reads from a non-null item either way.
        /// </summary>
        private InspectionItem mInspectionItem;
        /// <summary>
        /// Raised only after UpdateInspItems reports success; the save invokes it directly, so the
        /// opener should subscribe before the user can press Save.
        /// </summary>
        public event EventHandler isRefresh;

        #endregion

        #region Public field

        /// <summary>
        /// Sorted phrase texts offered by the Items picker; null when loading failed, after the
        /// error was logged and shown.
        /// </summary>
        public List<string> basicDictionaryName;
        #endregion

        #region Construction

        public EditFitnessHabitationPopupPage(int inventoryId,int itemId,String question, int dictionaryType)
        {
            // The constructor only stores the keys and shows the question; the item and the phrase
            // list are loaded in OnAppearing.
            InitializeComponent();

            this.inventoryId = inventoryId;
            this.itemId = itemId;
            this.question = question;
            this.dictionaryType = dictionaryType;
            lblQuestion.Text = this.question;
            this.mInspectionItem = new InspectionItem();
        }
        #endregion

        #region Override Method
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloaded on every appearance, so phrases added elsewhere show up the next time the
            // page appears.
            this.basicDictionaryName = GetBasicDictionarysByType(this.dictionaryType);
            GetInspItemByItemId(this.inventoryId, this.itemId);
            txtAnswer.Keyboard = Keyboard.Create(
                KeyboardFlags.CapitalizeSentence |
                KeyboardFlags.Suggestions
                );
            // The focus handler applies the same sentence-capitalising keyboard with suggestions
            // again each time the entry gains focus.
            txtAnswer.Focused += TxtAnswer_Focused;
        }
        void TxtAnswer_Focused(object sender, FocusEventArgs e)
        {
            txtAnswer.Keyboard = Keyboard.Create(
               KeyboardFlags.CapitalizeSentence |
               KeyboardFlags.Suggestions
               );
        }
        public async void AnnimationIn()
        {
            try
            {
                var content = this.Content;
                // Snaps the content to scale 0 with no duration, then grows it to full size over
                // 500 ms with a bouncing ease.
                await content.ScaleTo(0, 0);
                await content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }
        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps a tap outside the popup from closing it, so it closes only
            // through the close controls, the back button or a save.
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        #endregion

        #region Private Method

        public void GetInspItemByItemId(int inventoryId, int itemId)
        {
            try
            {
                // When this returns null, the empty item, the zero id and field type, and the
                // current answer text are all left as they were.
                var inspItem = sectionItemService.GetInspItemsByItemId(inventoryId, itemId);
                if (inspItem != null)
                {
                    this.mInspectionItem = inspItem;
                    this.txtAnswer.Text = inspItem.FieldAnswer;
                    this.id = inspItem.InspectionItemID;
                    this.fieldType = inspItem.FieldType;
                    // The info button shows only when the guidance notes hold some non-blank text.
                    if ((!string.IsNullOrWhiteSpace(inspItem.GuidanceNotes)) && (!string.IsNullOrEmpty(inspItem.GuidanceNotes)))
                    {
                        this.btnInfo.IsVisible = true;
                    }
                    else
                    {
                        this.btnInfo.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }

        }
        public List<string> GetBasicDictionarysByType(int type)
        {
            try
            {
                // Ordering before projecting makes the picker list phrases alphabetically by their
                // text.
                return dictionaryService.GetAllBasicDictionary(type).OrderBy(x => x.DictionaryText).Select(x => x.DictionaryText).ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
                return null;
            }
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
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region Events
        private void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Disabled first so a second tap cannot start another close while this one runs.
                this.bntClose.IsEnabled = false;
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Disabled so repeated taps cannot save twice; nothing re-enables it, not even the
                // catch block.
                this.btnSave.IsEnabled = false;
                // Whitespace-only answers are stored as an empty string, for example "   " becomes
                // "".
                if (string.IsNullOrWhiteSpace(this.txtAnswer.Text))
                {
                    this.txtAnswer.Text = string.Empty;
                }
                // Both outcomes close every popup on the stack; only a true result notifies the
                // opener. PopAllAsync is not awaited, so isRefresh fires while the popups are
                // still closing.
                if (sectionItemService.UpdateInspItems(inventoryId, itemId, this.txtAnswer.Text, fieldType, this.id))
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                    this.isRefresh.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void btnItems_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnItems.ScaleTo(1.1, 100, Easing.Linear);
                await btnItems.ScaleTo(1.0, 100, Easing.BounceIn);
                 // Opens the picker with the current phrase array; if loading failed, the list is
                 // null, ToArray throws, and the catch logs and shows the error.
                 DictionaryMenuListPopupPage basicDictionaryList = new DictionaryMenuListPopupPage(this.basicDictionaryName.ToArray(), ResourceMessage.selectItem, false);
                PopupNavigation.PushAsync(basicDictionaryList);
                // The picker sends back the chosen text as its sender; "Cancel" keeps the existing
                // answer, and a null sender changes nothing.
                basicDictionaryList.isRefresh += (se, ev) =>
                {
                    string result = (se as string);
                    if (result != null)
                    {
                        this.txtAnswer.Text = result == "Cancel" ? this.txtAnswer.Text : result;
                    }
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void btnAddItems_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnAddItems.ScaleTo(1.1, 100, Easing.Linear);
                await btnAddItems.ScaleTo(1.0, 100, Easing.BounceIn);
                // A blank answer only shows the required-answer message; nothing is checked or
                // saved.
                if (string.IsNullOrWhiteSpace(this.txtAnswer.Text))
                {
                    Common.DisplayInfoTopMessage(ResourceMessage.requiredAnswer);
                }
                else
                {
                    BasicDictionary dictionary = new BasicDictionary()
                    {
                        DictionaryText = txtAnswer.Text,
                        DictionaryType = dictionaryType
                    };
                    // The duplicate check uses both the text and the dictionary type. The list is
                    // reloaded only after a successful save, so the picker then includes the new
                    // phrase.
                    if (!dictionaryService.isExistBasicDictionary(this.txtAnswer.Text, this.dictionaryType))
                    {
                        if (dictionaryService.SaveBasicDisc(dictionary))
                        {
                            Common.DisplaySuccessMessage(ResourceMessage.dictionaryAdd, 2);
                            this.basicDictionaryName = GetBasicDictionarysByType(this.dictionaryType);
                        }
                    } else
                    {
                        Common.DisplayInfoMessage(ResourceMessage.existdictionary);
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void btnInfo_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnInfo.ScaleTo(1.1, 100, Easing.Linear);
                await btnInfo.ScaleTo(1.0, 100, Easing.BounceOut);
                // The notes come from the stored item loaded in OnAppearing; the button was made
                // visible only when those notes are not blank.
                PopupNavigation.PushAsync(new QuidanceNotePopupPage(this.mInspectionItem.GuidanceNotes));
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void btnSpeech_Clicked(object sender, EventArgs e)
        {
            string speechText;
            try
            {
                speechText = string.Empty;
                await btnSpeech.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeech.ScaleTo(1.0, 100, Easing.Linear);
                // Platforms other than iOS await the native recognizer directly, while iOS gets
                // its text later from a separate speech popup.
                if (Device.OS != TargetPlatform.iOS)
                {
                    string speechTextResult = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    speechText = speechTextResult;
                    // Dictated text is appended after a comma and space when the box already holds
                    // non-blank text; for example, "Cracked" plus "damp" gives "Cracked, damp".
                    // Otherwise it replaces the box.
                    if ((this.txtAnswer.Text != null) && (!string.IsNullOrEmpty(this.txtAnswer.Text)) && (!string.IsNullOrWhiteSpace(this.txtAnswer.Text)))
                    {
                        this.txtAnswer.Text = this.txtAnswer.Text + ", " + speechText;
                    }
                    else
                    {
                        this.txtAnswer.Text = speechText;
                    }
                }
                else
                {
                    SpeakPopupPage speakPopupPage = new SpeakPopupPage();
                    PopupNavigation.PushAsync(speakPopupPage);
                    // The handler is attached after the push and runs when the speech popup raises
                    // isRefresh, passing the recognised text as the sender. The same append rule
                    // is then applied.
                    speakPopupPage.isRefresh += (s, e1) =>
                    {
                        speechText = s as string;

                        if ((this.txtAnswer.Text != null) && (!string.IsNullOrEmpty(this.txtAnswer.Text)) && (!string.IsNullOrWhiteSpace(this.txtAnswer.Text)))
                        {
                            this.txtAnswer.Text = this.txtAnswer.Text + ", " + speechText;
                        }
                        else
                        {
                            this.txtAnswer.Text = speechText;
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                TheInventoryManager.Utility.Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            // Dispose forces a full garbage collection of every generation and releases none of
            // this page's own fields or services.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        #endregion
    }
}
