/*
 * Shows a popup for renaming one section of an inventory, entering the new name by typing or by
 * voice. The constructor records the inventory id and the current section name. The Save button
 * and the keyboard's Completed action both run RenameSectiona, which rejects blank or already-used
 * names before asking SectionItemService to update the header. Every close path raises isRefresh:
 * a successful rename passes an EventPara carrying the new name, and a cancel or a failed update
 * passes EventArgs.Empty. Handlers log each exception through FileManager and show its message
 * through Common.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.Speak;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.NewTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RenameCurrentSectionPopupPage : PopupPage, IDisposable
    {
        private string categoryName;
        private int categoryId;
        private int inventoryId;
        /// <summary>
        /// The caller should subscribe before the user can act, because every close path invokes
        /// this event directly.
        /// </summary>
        public event EventHandler isRefresh;
        private SectionItemService sectionItemService = new SectionItemService();
        #region Constructor  
        public RenameCurrentSectionPopupPage(int inventoryId, string categoryName, int categoryId)
        {
            InitializeComponent();
            this.categoryName = categoryName;
            this.categoryId = categoryId;
            this.inventoryId = inventoryId;
            // The title keeps the original name, so it still shows which section is being renamed
            // while the user edits.
            lblTitle.Text = "Rename Current Section - " + this.categoryName;
        }
        #endregion
        #region Private Method		

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on each appearance and enables word suggestions for the name entry.
            txtSectionName.Keyboard = Keyboard.Create(KeyboardFlags.Suggestions);
        }

        /// <summary>
        /// The popup then closes only through the close controls or after a save attempt.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want to close this popup page when a background of the popup page is clicked
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        /// <summary>
        /// Snaps the content to scale 0 with zero duration, then grows it back to full size over
        /// 500 ms with a bounce, so it pops in instead of fading.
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
        async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Gives press feedback by growing to 1.1 and returning to 1 in 100 ms steps, about
                // 200 ms in all, before closing.
                await bntClose.ScaleTo(1.1f, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);
                PopupService.ClosePopup();
                // Empty args tell the subscriber that no rename took place.
                isRefresh(this, EventArgs.Empty);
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
                PopupService.ClosePopup();
                isRefresh(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        async void btnSave_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                await btnSave.ScaleTo(1.1f, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.Linear);
                // Uses the same validation and update path as the keyboard's Completed action.
                this.RenameSectiona();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        private void TxtSectionName_Completed(object sender, System.EventArgs e)
        {
            try
            {
                this.RenameSectiona();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void RenameSectiona()
        {
            try
            {
                // A whitespace-only entry such as "   " is cleared to empty and a message is
                // shown, and the popup stays open for another try.
                if (string.IsNullOrEmpty(txtSectionName.Text) || string.IsNullOrWhiteSpace(txtSectionName.Text))
                {
                    txtSectionName.Text = string.Empty;
                    Common.DisplayInfoTopMessage(ResourceMessage.requiredSectionName);
                    return;
                }

                // Looks up the typed name within this inventory; a match means another section
                // already uses it, so the popup stays open.
                if(sectionItemService.GetInspItemBycategoryName(inventoryId, txtSectionName.Text))
                {
                    Common.DisplayInfoTopMessage(ResourceMessage.existsectionName);
                    return;
                }

                // Passes both the new name and the old categoryName so the service can find the
                // existing header; its boolean result decides which event args are sent.
                if (sectionItemService.UpdateInspItemHeader(inventoryId, txtSectionName.Text,categoryName))
                {
                    PopupService.ClosePopup();
                    isRefresh(this, new EventPara { categoryName = txtSectionName.Text });
                }
                else
                {
                    // The popup still closes after a failed update, but empty args keep the
                    // subscriber from treating the new name as applied.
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

        async void btnSpeech_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                string speechText = string.Empty;
                await btnSpeech.ScaleTo(1.1f, 100, Easing.Linear);
                await btnSpeech.ScaleTo(1, 100, Easing.Linear);

                // On platforms other than iOS the platform speech recognizer is awaited in place;
                // on iOS a SpeakPopupPage collects the speech and returns it later through its own
                // isRefresh event.
                if (Device.OS != TargetPlatform.iOS)
                {
                    speechText = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    // Dictation is appended rather than replacing the entry: "Kitchen" plus a
                    // dictated "shelf" becomes "Kitchen shelf", while a blank entry just takes the
                    // dictated text.
                    if (!string.IsNullOrEmpty(txtSectionName.Text) && !string.IsNullOrWhiteSpace(txtSectionName.Text))
                        txtSectionName.Text += " " + speechText;
                    else
                        txtSectionName.Text = speechText;
                }
                else
                {
                    SpeakPopupPage popupPage = new SpeakPopupPage();
                    PopupNavigation.PushAsync(popupPage);
                    popupPage.isRefresh += (object s, EventArgs e1) =>
                    {
                        // The recognized text arrives as the sender; a sender that is not a string
                        // becomes null here.
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtSectionName.Text) && !string.IsNullOrWhiteSpace(txtSectionName.Text))
                            txtSectionName.Text += " " + speechText;
                        else
                            txtSectionName.Text = speechText;

                    };
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        public void Dispose()
		{
            // Holds no resources of its own and only forces a full, blocking collection of every
            // generation.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
		#endregion
	}
}
