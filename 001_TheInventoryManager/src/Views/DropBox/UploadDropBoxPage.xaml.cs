/*
 * Signs the user in to Dropbox inside a web view and then either uploads a photo or just saves the
 * sign-in token. BindData sets redirectUri and loads the authorize page, which asks Dropbox to put
 * the access token in the URL fragment. WebDropBox_Navigated watches each navigation for that
 * redirect, reads the token and replaces the stored one in settings. It then calls DropboxImage to
 * upload the photo bytes, or pops the page and raises refreshPage. The isNavigate flag makes only
 * the first matching redirect count.
 */
using Acr.UserDialogs;
using Dropbox.Api;
using Dropbox.Api.Files;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.DropBox
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UploadDropBoxPage : ContentPage, IDisposable
    {
        public SettingsService settingsService = new SettingsService();

        /// <summary>
        /// Set in BindData before the web view gets its source, so it is ready by the time
        /// WebDropBox_Navigated compares each visited URL with it.
        /// </summary>
        private Uri redirectUri;

        /// <summary>
        /// When false, the page only fetches and stores a token, then pops and raises refreshPage
        /// instead of uploading.
        /// </summary>
        private bool isUploadImage = true;
        /// <summary>
        /// Set to true once the redirect is handled, so later navigations to the same URL are
        /// ignored.
        /// </summary>
        private bool isNavigate = false;

        byte[] imagePhoto;

        int id;
        int? inventoryId;

        public event EventHandler refreshPage;

        #region Constructor
        /// <summary>
        /// Upload mode: keeps the photo bytes and id, and isUploadImage stays at its default of
        /// true.
        /// </summary>
        public UploadDropBoxPage(byte[] imagePhoto, int id, int? inventoryId)
        {
            InitializeComponent();

            this.imagePhoto = imagePhoto;
            this.id = id;
            this.inventoryId = inventoryId;
        }

        /// <summary>
        /// imagePhoto stays null here, so this constructor suits the token-only mode.
        /// </summary>
        public UploadDropBoxPage(bool uploadImage)
        {
            InitializeComponent();

            this.isUploadImage = uploadImage;
        }
        #endregion

        #region PageLoad
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the authorize page is loaded again each time the page
            // is shown.
            BindData();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Forces a blocking collection of every generation each time the page leaves the
            // screen.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

        }

        public async void BindData()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...");
                // The loading overlay stays up for five seconds before the web view source is set;
                // the finally block hides it.
                await Task.Delay(5000);

                string clientId = "YOUR_DROPBOX_APP_KEY";

                redirectUri = new Uri("https://www.dropbox.com/1/oauth2/redirect_receiver");
                string url = @"https://www.dropbox.com/1/oauth2/authorize?response_type=token&redirect_uri={0}&client_id={1}";

                // {0} takes the redirect URI and {1} the client id.
                string authorizationUrl = string.Format(url, this.redirectUri, clientId);
                wvDropBox.Source = authorizationUrl;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion
        private void WebDropBox_Navigated(object sender, WebNavigatedEventArgs e)
        {
            try
            {
                if (e.Url.StartsWith(redirectUri.AbsoluteUri) && this.isNavigate == false && !string.IsNullOrEmpty(e.Url))
                {
                    // For example, ".../redirect_receiver#access_token=abc&token_type=bearer"
                    // splits into the base URL, "access_token=abc" and "token_type=bearer". Index
                    // 1 is the token pair, and splitting it on '=' yields "abc".
                    var parameters = e.Url.Split('#', '&');
                    if (parameters.Count() > 0)
                    {
                        string token = parameters[1].StartsWith("access_token=") ? parameters[1].Split('=')[1] : null;

                        if (!string.IsNullOrEmpty(token))
                        {
                            // Deleting before inserting leaves a single DropboxToken record in
                            // settings.
                            settingsService.deleteSettingByName((Utility.Settings.DropboxToken).ToString());
                            settings stsettings = new settings()
                            {
                                Setting = (Utility.Settings.DropboxToken).ToString(),
                                sName = "DropboxToken",
                                sValue = token
                            };
                            settingsService.InsertSettings(stsettings);
                        }

                        // Set before branching, so repeat Navigated events for the same redirect
                        // skip this block.
                        this.isNavigate = true;
                        if (isUploadImage)
                        {
                            // The token can be null here, and then DropboxImage does nothing and
                            // the page stays open.
                            DropboxImage(imagePhoto, id, token);
                        }
                        else
                        {
                            Navigation.PopAsync();
                            // Raised right after the pop starts, because PopAsync is not awaited.
                            refreshPage(this, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }



        /// <summary>
        /// Needs a non-empty token. It wraps the bytes in a stream, uploads them to the Inventory
        /// folder under a fresh name, shows a success message and pops the page. Errors are logged
        /// and shown, and the page stays open.
        /// </summary>
        public async void DropboxImage(byte[] imgbyte, int id, string dropboxToken)
        {
            try
            {
                if (!string.IsNullOrEmpty(dropboxToken))
                {
                    using (var dbx = new DropboxClient(dropboxToken))
                    {
                        var memoryStream = new MemoryStream(imgbyte);
                        // Awaiting the upload makes the success message and pop wait for the
                        // upload; a fresh GUID in each name means Overwrite never replaces an
                        // existing photo.
                        await dbx.Files.UploadAsync("/Inventory/Inv-" + Guid.NewGuid().ToString() + ".jpg", WriteMode.Overwrite.Instance, body: memoryStream);
                        Common.DisplaySuccessMessage(ResourceMessage.imgUploaded, 2);
                        Navigation.PopAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void WvDropBox_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                // Raises the requested height to 1.5 times the current rendered height, for
                // example from 400 to 600.
                slMain.HeightRequest = Convert.ToDouble(slMain.Height * 1.5);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void WvDropBox_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                // Divides the request by 1.5 (600 becomes 400), which restores the earlier size
                // when the rendered height matched the request.
                slMain.HeightRequest = slMain.HeightRequest / 1.5;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            // Forces the same full collection as OnDisappearing.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
