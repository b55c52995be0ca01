/*
 * Shows the tenant, clerk and verifier names and signature images stored for one inventory, and
 * lets the user add or replace each signature. The constructor keeps the inventory id and a
 * SignatureService, then calls GetSignaturesByInvId to fill the labels and switch each signature
 * section between its image and its add button. Every add or edit button opens a
 * SignaturePopupPage for that inventory and signer type and subscribes to its isRefresh event,
 * which reruns GetSignaturesByInvId so the page shows the saved signature. Leaving the page or
 * disposing it forces a full garbage collection.
 */
using System;
using System.Runtime.CompilerServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.Export;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.Export {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePage : ContentPage, IDisposable {
        /// <summary>
        /// Created once in the constructor and reused by every reload, so it must be assigned
        /// before GetSignaturesByInvId first runs.
        /// </summary>
        SignatureService signatureService;
        /// <summary>
        /// Inventory whose signatures are shown; the click handlers pass it to each popup and to
        /// the reload that the popup's isRefresh event triggers.
        /// </summary>
        int inventoryId;
        public SignaturePage(int inventoryId) {
            try {
                InitializeComponent();
                // Lets the page content extend under the iOS safe-area insets instead of being
                // padded inside them.
                On<iOS>().SetUseSafeArea(false);
                Common.Orientation(Orientation.Unspecified);
                // Stored before the first load so the click handlers can use it later.
                this.inventoryId = inventoryId;
                signatureService = new SignatureService();
                GetSignaturesByInvId(inventoryId);
            } catch (Exception ex) {
                // Constructor failures are only shown to the user and are not written to the log,
                // unlike the other methods.
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            // Forces a blocking collection of every generation each time the page leaves view.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        public void GetSignaturesByInvId(int inventoryId) {
            try {
                // One record carries all three signers' names and signature bytes; if the service
                // returns null, the labels, images and buttons keep the state they had before the
                // call.
                signatures Sign = signatureService.GetSignatureByInvId(inventoryId);
                if (Sign != null) {
                    // An empty name is shown as "None"; any other value is assigned unchanged.
                    lblTenantName.Text = (Sign.TenantName == string.Empty ? "None" : Sign.TenantName);
                    lblClerkName.Text = (Sign.ClerkName == string.Empty ? "None" : Sign.ClerkName);
                    lblVerifierName.Text = (Sign.VerifierName == string.Empty ? "None" : Sign.VerifierName);
                    // A non-null byte array is drawn into imgTenant, its container shown at a
                    // fixed height of 170 and the add button hidden; a null array hides the
                    // container and shows the add button instead.
                    if (Sign.TenantSignature != null) {
                        Common.ByteToImage(Sign.TenantSignature, imgTenant);
                        slTenant.IsVisible = true;
                        imgTenant.HeightRequest = 170;
                        imgTenant.IsVisible = true;
                        btnAddTenantSign.IsVisible = false;
                    } else {
                        slTenant.IsVisible = false;
                        btnAddTenantSign.IsVisible = true;
                    }
                    // The clerk section is driven by the AgentSignature bytes and follows the same
                    // image-or-button rule as the tenant.
                    if (Sign.AgentSignature != null) {
                        Common.ByteToImage(Sign.AgentSignature, imgClerk);
                        slClerk.IsVisible = true;
                        imgClerk.HeightRequest = 170;
                        imgClerk.IsVisible = true;
                        btnAddClerkSign.IsVisible = false;
                    } else {
                        slClerk.IsVisible = false;
                        btnAddClerkSign.IsVisible = true;
                    }
                    // Same rule for the verifier, whose add button is btnAddVarifierSign.
                    if (Sign.VerifierSignature != null) {
                        Common.ByteToImage(Sign.VerifierSignature, imgVerifier);
                        slVerifier.IsVisible = true;
                        imgVerifier.HeightRequest = 170;
                        imgVerifier.IsVisible = true;
                        btnAddVarifierSign.IsVisible = false;
                    } else {
                        slVerifier.IsVisible = false;
                        btnAddVarifierSign.IsVisible = true;
                    }
                }
            } catch (Exception ex) {
                // Logs the full exception text on a new line with an " [Error] " prefix, then
                // shows only the message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnAddTenantSign_Clicked(object sender, EventArgs e) {
            try {
                // The signer type reaches the popup as the SignType value cast to int.
                SignaturePopupPage page = new SignaturePopupPage(inventoryId, (int)SignType.Tenant);
                // The push is not awaited, so the handler goes straight on to subscribing to the
                // popup's event.
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(page);
                // When the popup raises isRefresh, the page reloads the record so a signature
                // saved there appears here.
                page.isRefresh += (s1, e1) => {
                    GetSignaturesByInvId(inventoryId);
                };
            } catch (Exception ex) {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnAddClerkSign_Clicked(object sender, EventArgs e) {
            try {
                SignaturePopupPage page = new SignaturePopupPage(inventoryId, (int)SignType.Clerk);
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(page);
                page.isRefresh += (s1, e1) => {
                    GetSignaturesByInvId(inventoryId);
                };
            } catch (Exception ex) {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void btnAddVarifierSign_Clicked(object sender, EventArgs e) {
            try {
                SignaturePopupPage page = new SignaturePopupPage(inventoryId, (int)SignType.Verifier);
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(page);
                page.isRefresh += (s1, e1) => {
                    GetSignaturesByInvId(inventoryId);
                };
            } catch (Exception ex) {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Opens the same popup with the same signer type as btnAddVarifierSign_Clicked; this page
        /// passes only the inventory id and type, not the current signature.
        /// </summary>
        private void BtnEditVerifier_Clicked(object sender, EventArgs e) {
            try {
                SignaturePopupPage page = new SignaturePopupPage(inventoryId, (int)SignType.Verifier);
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(page);
                page.isRefresh += (s1, e1) => {
                    GetSignaturesByInvId(inventoryId);
                };
            } catch (Exception ex) {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Mirrors btnAddClerkSign_Clicked, using the Clerk type and the same reload on isRefresh.
        /// </summary>
        private void BtnEditClerk_Clicked(object sender, EventArgs e) {
            try {
                SignaturePopupPage page = new SignaturePopupPage(inventoryId, (int)SignType.Clerk);
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(page);
                page.isRefresh += (s1, e1) => {
                    GetSignaturesByInvId(inventoryId);
                };
            } catch (Exception ex) {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Mirrors btnAddTenantSign_Clicked, using the Tenant type and the same reload on
        /// isRefresh.
        /// </summary>
        private void BtnEditTenant_Clicked(object sender, EventArgs e) {
            try {
                SignaturePopupPage page = new SignaturePopupPage(inventoryId, (int)SignType.Tenant);
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(page);
                page.isRefresh += (s1, e1) => {
                    GetSignaturesByInvId(inventoryId);
                };
            } catch (Exception ex) {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Releases nothing itself; it only forces the same full collection as OnDisappearing.
        /// </summary>
        public void Dispose() {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
