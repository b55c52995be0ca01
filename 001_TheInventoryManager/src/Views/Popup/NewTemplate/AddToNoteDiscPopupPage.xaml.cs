/*
 * A popup that offers one comment text for saving as a reusable inspection note through
 * DictionaryService. The constructor stores a category id and the comment. OnAppearing copies the
 * comment into four entry boxes and enables only the add buttons that fit that category. Each add
 * handler builds an InspectionNotesDictionary with a category id and the text from its box, and
 * disables its own button once the save reports success. Both close controls close the popup
 * through PopupService and then raise isRefresh; handler exceptions are logged through FileManager
 * and shown to the user.
 */
using Rg.Plugins.Popup.Pages;
using System;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.NewTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddToNoteDiscPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// One service instance is shared by all four add handlers.
        /// </summary>
        private DictionaryService disctionaryService = new DictionaryService();
        private int categoryId;
        private string comment;
        /// <summary>
        /// Raised by both close handlers, right after PopupService.ClosePopup is called.
        /// </summary>
        public event EventHandler isRefresh;

        public AddToNoteDiscPopupPage(int categoryId,string comment)
        {
            InitializeComponent();
            this.categoryId = categoryId;
            this.comment = comment;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            txtComments.Text = comment;
            txtGenral.Text = comment;
            txtInterior.Text = comment;
            txtExterior.Text = comment;
            // Only the general button is always left enabled. For example, categoryId 1 leaves
            // general and interior enabled, categoryId 2 leaves general and exterior enabled, and
            // any other value, such as 0 or 5, leaves general and comments enabled.
            if(categoryId==1)
            {
                btnAddExterior.IsEnabled = false;
                btnAddComments.IsEnabled = false;
            }
            else if(categoryId==2)
            {
                btnAddInterior.IsEnabled = false;
                btnAddComments.IsEnabled = false;
            }
            else
            {
                btnAddInterior.IsEnabled = false;
                btnAddExterior.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returning false keeps the popup open when the area outside it is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked() => false;

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        public async void Annimation()
        {
            try
            {
                // Scaling to 0 over 0 ms hides the content at once, so the next step can bounce it
                // back to full size over 500 ms.
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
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
                // Makes a short pulse to 1.1 and back, about 200 ms in total, before the popup
                // closes.
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);
                PopupService.ClosePopup();
                // Listeners are notified only after the close request has been made.
                isRefresh.Invoke(this, EventArgs.Empty);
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
                isRefresh.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Pressing Completed in the comments box moves focus to the general box.
        /// </summary>
        private void txtComments_Completed(object sender, EventArgs e)
        {
            txtGenral.Focus();
        }

        private void btnAddGenral_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A null or empty box returns without saving, and the button stays enabled.
                if (string.IsNullOrEmpty(txtGenral.Text))
                    return;
                InspectionNotesDictionary inspectionNotesDictionary = new InspectionNotesDictionary();
                // General notes are always saved with category 0, whatever categoryId the popup
                // was given.
                inspectionNotesDictionary.InspectionCategoryID = 0;
                inspectionNotesDictionary.InspectionNote = txtGenral.Text;
                // If the save reports failure, the button stays enabled so the user can try again.
                if (disctionaryService.SaveInspNoteDisc(inspectionNotesDictionary))
                    btnAddGenral.IsEnabled = false;
                return;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        private void btnAddComments_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtComments.Text))
                    return;
                InspectionNotesDictionary inspectionNotesDictionary = new InspectionNotesDictionary();
                // This is the only handler that uses the category passed to the constructor
                // instead of a fixed id.
                inspectionNotesDictionary.InspectionCategoryID = this.categoryId;
                inspectionNotesDictionary.InspectionNote = txtComments.Text;
                if (disctionaryService.SaveInspNoteDisc(inspectionNotesDictionary))
                    btnAddComments.IsEnabled = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void BtnAddInterior_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtInterior.Text))
                    return;
                InspectionNotesDictionary inspectionNotesDictionary = new InspectionNotesDictionary();
                // Interior notes are saved with the fixed category 1.
                inspectionNotesDictionary.InspectionCategoryID = 1;
                inspectionNotesDictionary.InspectionNote = txtInterior.Text;
                if (disctionaryService.SaveInspNoteDisc(inspectionNotesDictionary))
                    btnAddInterior.IsEnabled = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void BtnAddExterior_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtExterior.Text))
                    return;
                InspectionNotesDictionary inspectionNotesDictionary = new InspectionNotesDictionary();
                // Exterior notes are saved with the fixed category 2.
                inspectionNotesDictionary.InspectionCategoryID = 2;
                inspectionNotesDictionary.InspectionNote = txtExterior.Text;
                if (disctionaryService.SaveInspNoteDisc(inspectionNotesDictionary))
                    btnAddExterior.IsEnabled = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }

        }

        public void Dispose()
        {
            // Forces a blocking collection of every generation. The page itself releases nothing
            // here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
