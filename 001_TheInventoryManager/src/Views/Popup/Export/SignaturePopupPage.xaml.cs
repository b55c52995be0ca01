/*
 * Shows a popup that captures one signature and signer name for an inventory, in the role of
 * tenant, clerk or verifier. The constructor sets the titles from the role; each time the page
 * appears, it loads the stored signature record and fills the name box for that role. Save turns
 * the drawn pad into PNG bytes. It puts only that role's name and image on a new record keyed by
 * the inventory id, then updates or inserts depending on whether a record already exists. Save,
 * the close button and the close label all close the popup and then raise isRefresh so the opener
 * can reload; errors are logged and shown to the user.
 */
using Rg.Plugins.Popup.Pages;
using SignaturePad.Forms;
using System;
using System.IO;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.Export
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePopupPage : PopupPage,IDisposable
    {
        SignatureService signatureService;
        /// <summary>
        /// Raised after the popup closes. It is invoked without a null check, so a subscriber must
        /// be attached before any close path runs; otherwise the call throws into the handler's
        /// catch, after the popup has already closed.
        /// </summary>
        public event EventHandler isRefresh;
        private int inventoryId;
        /// <summary>
        /// Holds a SignType value as an int and selects which name and image fields are read and
        /// written.
        /// </summary>
        private int signType;
        private signatures mSignature;
        public SignaturePopupPage(int inventoryId,int signType)
        {
            InitializeComponent();

            this.inventoryId = inventoryId;
            this.signType = signType;
            mSignature = new signatures();
            signatureService = new SignatureService();
            // The title uses the enum member's name, so a tenant role gives "Add Tenant
            // Signature".
            lblTitle.Text = "Add " + ((SignType)this.signType).ToString() + " Signature";
            if (this.signType == (int)SignType.Tenant)
            {
                lblName.Text += " (On behalf of all tenants)";
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloaded on every appearance, so the name box reflects the latest stored record.
            // GetSignByInvId returns an empty record rather than null, so the branch below always
            // runs and leaves the box empty when no name is stored.
            mSignature = GetSignByInvId(inventoryId);
            txtSignName.Keyboard = Keyboard.Create(KeyboardFlags.Suggestions | KeyboardFlags.CapitalizeWord);
            // Each appearance attaches this handler again without removing the earlier one; the
            // handler only resets the keyboard, so repeated calls have no further effect.
            txtSignName.Focused += TxtSignName_Focused;
            if (mSignature != null)
            {
                if (signType == (int)SignType.Tenant)
                {
                    txtSignName.Text = mSignature.TenantName;
                }
                else if (signType == (int)SignType.Clerk)
                {
                    txtSignName.Text = mSignature.ClerkName;
                }
                else if (signType == (int)SignType.Verifier)
                {
                    txtSignName.Text = mSignature.VerifierName;
                }
            }
        }

        /// <summary>
        /// Reapplies word capitalisation and suggestions whenever the box takes focus.
        /// </summary>
        private void TxtSignName_Focused(object sender, FocusEventArgs e)
        {
            txtSignName.Keyboard = Keyboard.Create(KeyboardFlags.Suggestions | KeyboardFlags.CapitalizeWord);
        }
        /// <summary>
        /// Collapses the content to zero size instantly, then grows it back to full size over 500
        /// ms with a bounce.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Returns the stored record for the inventory, or a new empty record when none is found or
        /// the lookup throws, so the result is never null.
        /// </summary>
        public signatures GetSignByInvId(int inventoryId)
        {
            signatures outSignature = new signatures();
            try
            {
                signatures signature = signatureService.GetSignatureByInvId(inventoryId);
                if (signature != null)
                {
                    outSignature = signature;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            return outSignature;
        }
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
        /// Pulses the button to 1.1 scale and back over 200 ms in total, then closes without
        /// saving.
        /// </summary>
        private async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);
                PopupService.ClosePopup();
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

        /// <summary>
        /// Moves focus from the name box to the signature pad when the user finishes typing.
        /// </summary>
        private void txtName_Completed(object sender, EventArgs e)
        {
            try
            {
                signature.Focus();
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
                bool isSaved = false;
                byte[] sign = null;
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.Linear);
                var list = signature.Points;
                // The drawn strokes are rendered to a PNG stream; when the result is null, the
                // role's image field is stored as null.
                Stream stream = await signature.GetImageStreamAsync(SignatureImageFormat.Png, false, true);

                // Chooses between update and insert, so a second role signing the same inventory
                // updates the existing row instead of adding a new one.
                var isSavedInDB = signatureService.GetSignByInvId(inventoryId);
                if (stream != null)
                {
                    sign = Common.StreamToImage(stream);
                }
                var signatures = new signatures
                {
                    InventoryID = inventoryId
                };
                // A null or whitespace-only name is stored as an empty string; for example, "   "
                // becomes "".
                if (string.IsNullOrEmpty(txtSignName.Text) || string.IsNullOrWhiteSpace(txtSignName.Text))
                {
                    txtSignName.Text = string.Empty;
                }
                // Only the current role's fields are set on the new record, so each role-specific
                // update method receives that role's name and image alongside the inventory id.
                if (signType == (int)SignType.Tenant)
                {
                    signatures.TenantSignature = sign;
                    signatures.TenantName = txtSignName.Text;
                    if (isSavedInDB)
                    {
                        isSaved = signatureService.UpdateSignatureTenant(signatures);
                    }
                    else
                    {
                        isSaved = signatureService.SaveSignature(signatures);
                    }
                }
                else if (signType == (int)SignType.Clerk)
                {
                    signatures.AgentSignature = sign;
                    signatures.ClerkName = txtSignName.Text;
                    if (isSavedInDB)
                    {
                        isSaved = signatureService.UpdateSignatureClerk(signatures);
                    }
                    else
                    {
                        isSaved = signatureService.SaveSignature(signatures);
                    }
                }
                else if (signType == (int)SignType.Verifier)
                {
                    signatures.VerifierSignature = sign;
                    signatures.VerifierName = txtSignName.Text;
                    if (isSavedInDB)
                    {
                        isSaved = signatureService.UpdateSignatureVeriFire(signatures);
                    }
                    else
                    {
                        isSaved = signatureService.SaveSignature(signatures);
                    }
                }
                // When the save reports failure, or when signType matches none of the three roles,
                // the popup stays open with the user's input intact.
                if (isSaved)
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

        #region dispose method
        /// <summary>
        /// Forces a blocking full collection across all generations; it frees nothing that the page
        /// owns directly and does not detach the focus handler.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        #endregion
    }
}
