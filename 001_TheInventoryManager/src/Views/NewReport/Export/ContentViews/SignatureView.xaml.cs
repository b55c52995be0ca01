/*
 * Shows the tenant, clerk and verifier names and signature images for one inventory, and lets the
 * user add or replace each signature. GetSignaturesByInvId reads one record through
 * SignatureService. For each of the three parties, it either draws the stored bytes into that
 * party's image and hides its add button, or hides the image area and shows the add button. Every
 * add and edit handler opens a SignaturePopupPage for the stored inventory id with a party number,
 * then reloads the same record when the popup raises isRefresh. Each method catches its own errors
 * and reports them with Common.DisplayErrorMessage, and all but the constructor also log them
 * through FileManager.
 */
using Rg.Plugins.Popup.Services;
using System;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.Export;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.Export.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureView : ContentView, IDisposable
    {
        /// <summary>
        /// Created once in the constructor and reused by every reload.
        /// </summary>
        SignatureService signatureService;
        /// <summary>
        /// Kept from the constructor so the click handlers and their refresh callbacks all work on
        /// the same inventory.
        /// </summary>
        int inventoryId;
        public SignatureView(int inventoryId)
        {
            try
            {
                // InitializeComponent must run before GetSignaturesByInvId, because that method
                // writes to the XAML-named labels, images and buttons.
                InitializeComponent();
                this.inventoryId = inventoryId;
                signatureService = new SignatureService();
                GetSignaturesByInvId(inventoryId);
            }
            catch (Exception ex)
            {
                // Catches failures from InitializeComponent or from creating the service; errors
                // inside GetSignaturesByInvId are already caught and logged in that method.
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Public, and called again by each popup callback; every call rewrites all three party
        /// sections from the current record.
        /// </summary>
        public void GetSignaturesByInvId(int inventoryId)
        {
            try
            {
                // When the service returns null, nothing on the view changes, so the controls keep
                // their XAML defaults or the state from the previous load.
                var data = signatureService.GetSignatureByInvId(inventoryId);
                if (data != null)
                {
                    // Only an exact empty string is shown as "None"; a non-empty name such as
                    // "Smith" is shown unchanged.
                    lblTenantName.Text = data.TenantName == string.Empty ? "None" : data.TenantName;
                    lblClerkName.Text = data.ClerkName == string.Empty ? "None" : data.ClerkName;
                    lblVerifirName.Text = data.VerifierName == string.Empty ? "None" : data.VerifierName;
                    // A signed party has its bytes rendered into imgTenant and its container shown
                    // at a fixed image height of 170, and its add button is hidden.
                    if (data.TenantSignature != null)
                    {
                        Common.ByteToImage(data.TenantSignature, imgTenant);
                        slTenant.IsVisible = true;
                        imgTenant.HeightRequest = 170;
                        imgTenant.IsVisible = true;
                        btnAddTenantSign.IsVisible = false;
                    }
                    else
                    {
                        // For an unsigned party, hiding slTenant hides the image area, and the add
                        // button is shown so a signature can be captured.
                        slTenant.IsVisible = false;
                        btnAddTenantSign.IsVisible = true;
                    }

                    // Same pattern as the tenant block, using AgentSignature for the clerk
                    // controls.
                    if (data.AgentSignature != null)
                    {
                        Common.ByteToImage(data.AgentSignature, imgClerk);
                        slClerk.IsVisible = true;
                        imgClerk.HeightRequest = 170;
                        imgClerk.IsVisible = true;
                        btnAddClerkSign.IsVisible = false;
                    }
                    else
                    {
                        slClerk.IsVisible = false;
                        btnAddClerkSign.IsVisible = true;
                    }

                    // Same pattern again, for the verifier controls.
                    if (data.VerifierSignature != null)
                    {
                        Common.ByteToImage(data.VerifierSignature, imgVerifire);
                        slVerifire.IsVisible = true;
                        imgVerifire.HeightRequest = 170;
                        imgVerifire.IsVisible = true;
                        btnAddVarifierSign.IsVisible = false;
                    }
                    else
                    {
                        slVerifire.IsVisible = false;
                        btnAddVarifierSign.IsVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The log gets the full exception text, including the stack trace, while the user
                // sees only the message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// To Add Tenant Signature
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddTenantSign_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Tenant add and tenant edit both open the popup with party number 1 and the
                // stored inventory id.
                SignaturePopupPage popup = new SignaturePopupPage(inventoryId, 1);
                // PushAsync is not awaited, so the isRefresh handler below is attached right after
                // the push starts, and the click handler returns without waiting for the popup to
                // close.
                PopupNavigation.PushAsync(popup, true);
                // closed event
                popup.isRefresh += (s1, e1) =>
                {
                    // When the popup raises isRefresh, the whole record is read again so the new
                    // signature and the changed button state appear.
                    GetSignaturesByInvId(inventoryId);
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// To Add Clerk Signature
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddClerkSign_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Clerk add and clerk edit both pass party number 2.
                SignaturePopupPage popup = new SignaturePopupPage(inventoryId, 2);
                PopupNavigation.PushAsync(popup, true);
                // closed event
                popup.isRefresh += (s1, e1) =>
                {
                    GetSignaturesByInvId(inventoryId);
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// To Add Verifier Signature
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddVarifierSign_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Verifier add and verifier edit both pass party number 3.
                SignaturePopupPage popup = new SignaturePopupPage(inventoryId, 3);
                PopupNavigation.PushAsync(popup, true);
                // closed event
                popup.isRefresh += (s1, e1) =>
                {
                    GetSignaturesByInvId(inventoryId);
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// To Update Verifier Signature
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnEditVerifier_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Makes the same call as btnAddVarifierSign_Clicked; each click creates a new
                // popup and a new isRefresh subscription.
                SignaturePopupPage popup = new SignaturePopupPage(inventoryId, 3);
                PopupNavigation.PushAsync(popup, true);
                // closed event
                popup.isRefresh += (s1, e1) =>
                {
                    GetSignaturesByInvId(inventoryId);
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            // Releases no fields; it only requests a forced, blocking collection of every
            // generation.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        /// <summary>
        /// To Update Clerk Signature
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnEditClerk_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Makes the same call as btnAddClerkSign_Clicked, with party number 2.
                SignaturePopupPage popup = new SignaturePopupPage(inventoryId, 2);
                PopupNavigation.PushAsync(popup, true);
                // closed event
                popup.isRefresh += (s1, e1) =>
                {
                    GetSignaturesByInvId(inventoryId);
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// To Update Tenant Signature
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnEditTenant_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Makes the same call as btnAddTenantSign_Clicked, with party number 1.
                SignaturePopupPage popup = new SignaturePopupPage(inventoryId, 1);
                PopupNavigation.PushAsync(popup, true);
                // closed event
                popup.isRefresh += (s1, e1) =>
                {
                    GetSignaturesByInvId(inventoryId);
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
