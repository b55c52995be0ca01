using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Views.Popup.QuidanceNote
{
    /// <summary>
    /// Popup page that shows a guidance note.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuidanceNotePopupPage : PopupPage, IDisposable
    {
        
        private string note;
       
        public QuidanceNotePopupPage(string note)
        {
            InitializeComponent();
            this.note = note;
            // A null note throws NullReferenceException here; the text is cut to the first 2000
            // characters, so a 2500-character note shows characters 0 to 1999.
            if (this.note.Length > 2000)
            {
                lblNote.Text = this.note.Substring(0, 2000);
            }
            else
            {
                lblNote.Text = this.note;
            }
        }

        /// <summary>
        /// on Appearing ...
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        #region Public Methods
        /// <summary>
        /// Annimations
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                // Scaling to zero over zero milliseconds hides the content at once, so the 100 ms
                // grow to full size starts from nothing.
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 100, Easing.Linear);
            }
            catch (Exception ex)
            {
                // The method is async void, so an exception here would not reach the caller; it is
                // logged and shown instead.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Handles the background click event
        /// </summary>
        /// <returns>Always true</returns>
        protected override bool OnBackgroundClicked()
        {
            // Returning true keeps taps outside the frame from reaching the base handling, which
            // leaves the close button as the way to dismiss.
            return true;
        }
        /// <summary>
        /// Handles the back button
        /// </summary>
        /// <returns>The base implementation's result</returns>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// To close popup 
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">EventArgs e </param>
        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            PopupService.ClosePopup();
        }


        /// <summary>
        /// Clean up overall system memory
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
