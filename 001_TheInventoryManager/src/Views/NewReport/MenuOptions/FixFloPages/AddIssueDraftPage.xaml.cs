/*
 * Lets the user write a title and fault notes for an issue draft tied to an inventory and,
 * optionally, an item, pick which of the item's photos to attach, and add new shots from the
 * camera or gallery. The constructor loads any saved draft for the item, fills the text boxes and
 * marks photos already linked to it. OnAppearing re-reads the camera setting each time the page
 * shows. The camera, gallery and save buttons all call SaveIssueDraft first and continue only when
 * it returns true, which happens once the draft row exists and issueDraftId is positive, so the
 * media rows written afterwards carry that id. The photo grid's height comes from the photo count
 * and a column count chosen by orientation, platform and idiom.
 */
using Acr.UserDialogs;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Camera;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions.FixFloPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddIssueDraftPage : ContentPage, IDisposable
    {
        #region Variables
        /// <summary>
        /// Inventory the draft belongs to; written into the draft row and into every media row this
        /// page inserts.
        /// </summary>
        private int inventoryId;
        private string title;
        /// <summary>
        /// When true, SaveIssueDraft shows a message and returns false, which also stops the camera
        /// and gallery buttons from adding photos.
        /// </summary>
        private bool isExported;
        private bool isRefresh = true;
        /// <summary>
        /// Zero until a saved draft is loaded or a new one is inserted; a positive value makes
        /// SaveIssueDraft update instead of insert, and it is stamped on every media row.
        /// </summary>
        private int issueDraftId;
        /// <summary>
        /// Read from settings in OnAppearing; decides whether the camera button opens
        /// FixFloIssueCameraPage (false) or the media plugin's camera (true).
        /// </summary>
        private bool isUseCustomCamera;
        /// <summary>
        /// A value above zero makes the constructor load the item's saved draft; where a plain int
        /// is needed, null is passed as 0.
        /// </summary>
        int? ItemId; //Issue Redesign

        private Services.IssueDraftService draftService;
        private Services.SettingsService settingsService;

        private IssueDraft issueDraft;
        private List<IssueDraftMedia> issueDraftMedias;

        //Issue Redesign
        private List<invphoto> invphotos;
        private List<string> notesList;
        #endregion

        #region Constructor
        /// <summary>
        /// Fields are assigned before GetIssueByItemId runs because that call reads invphotos and
        /// the services. The title argument pre-fills the title box but is replaced by a saved
        /// draft's title when one is found.
        /// </summary>
        public AddIssueDraftPage(bool isExported, int inventoryId, string title, List<invphoto> invphotos, List<string> notesList, int? ItemId)
        {
            InitializeComponent();

            // Turns off the iOS safe-area insets, so the page's content is not padded away from
            // the screen edges.
            On<iOS>().SetUseSafeArea(false);
            Common.Orientation(Utility.Orientation.Unspecified);
            this.inventoryId = inventoryId;
            this.title = title;
            this.isExported = isExported;
            this.invphotos = invphotos;
            txtIssueTitle.Text = title;
            this.notesList = notesList;
            this.ItemId = ItemId;

            issueDraft = new IssueDraft();
            issueDraftMedias = new List<IssueDraftMedia>();

            draftService = new Services.IssueDraftService();
            settingsService = new Services.SettingsService();

            // On Windows the system navigation bar and back button are hidden, and the page shows
            // its own grdNavigationBar in their place.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
                Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
            }

            if (this.ItemId > 0) // if ItemId is set, then get notes and Medias by ItemId
            {
                // The check above is false for null, so ItemId has a value here and the ?? 0
                // fallback only satisfies the int parameter.
                GetIssueByItemId(inventoryId, ItemId ?? 0);
            }
        }
        #endregion

        #region Pge Methods
        /// <summary>
        /// Runs on every appearance, including returns from the camera page, so App.currPhotoPage
        /// is reset to this page and a changed camera setting takes effect without rebuilding the
        /// page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.currPhotoPage = this;
            txtIssueTitle.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
            txtIssueNote.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);
            GetCustomCameraByType();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full blocking collection of every generation each time the page is hidden,
            // which includes having another page pushed on top of it.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
        #endregion

        #region Service Call
        /// <summary>
        /// With a saved draft, its id, title and notes fill the page, and the grid is built by the
        /// overload that marks already-linked photos. Without one, the grid shows invphotos as
        /// passed in. Errors are logged and shown but not rethrown, so the constructor still
        /// completes.
        /// </summary>
        public void GetIssueByItemId(int InventoryId, int ItemId)
        {
            try
            {
                var issueDrafts = draftService.GetIssueByItemId(InventoryId, ItemId);
                if (issueDrafts != null)
                {
                    issueDraftId = issueDrafts.Id;
                    txtIssueTitle.Text = issueDrafts.IssueTitle;
                    txtIssueNote.Text = issueDrafts.FaultNotes;
                    GetIssueDraftMediaByDraftId(InventoryId, ItemId);
                }
                else
                {
                    GetIssueDraftMediaByDraftId(invphotos);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Sets both check flags on each invphoto whose id appears among the ids of the item's
        /// media rows, so previously attached photos come up checked. Flags are only ever set here,
        /// never cleared. A null result from the service empties the grid and hides the footer.
        /// </summary>
        public void GetIssueDraftMediaByDraftId(int inventoryId, int ItemId)
        {
            try
            {
                var issueDraftMedias = draftService.GetAllIssuesDraftMediaByItemId(inventoryId, ItemId);
                if (issueDraftMedias != null)
                {
                    var list = issueDraftMedias.Select(x => x.id).ToList();
                    foreach (var media in invphotos)
                    {
                        if (list.Contains(media.id))
                        {
                            media._IsCheckPhoto = media.IsCheckPhoto = true;
                        }
                    }

                    // Column count: landscape iOS uses 9 on a tablet and 6 on a phone, landscape
                    // on other platforms uses 8 and 5, and portrait uses 6 and 3 on every
                    // platform.
                    double rows = 0d;
                    double columns = 0d;

                    if (App.ScreenWidth > App.ScreenHeight)
                    {
                        if (Device.OS == TargetPlatform.iOS)
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                columns = 9;
                            }
                            else
                            {
                                columns = 6;
                            }
                        }
                        else
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                columns = 8;
                            }
                            else
                            {
                                columns = 5;
                            }
                        }
                    }
                    else
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            columns = 6;
                        }
                        else
                        {
                            columns = 3;
                        }
                    }
                    // Each grid row is given 110 units. For example, 7 photos on a portrait phone
                    // use 3 columns, so Math.Ceiling(7 / 3) = 3 rows and a height of 330. An empty
                    // list gives 0 rows and a zero height.
                    rows = Math.Ceiling(Convert.ToDouble(invphotos.Count) / columns);
                    flvItemPhotos.HeightRequest = rows * 110;
                    // ToList hands the view a new List instance rather than the invphotos field
                    // itself.
                    flvItemPhotos.FlowItemsSource = invphotos.ToList();
                    grdFooter.IsVisible = true;
                }
                else
                {
                    flvItemPhotos.FlowItemsSource = null;
                    flvItemPhotos.HeightRequest = 0;
                    grdFooter.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // Hides the loading dialog on every path, including errors, so a spinner shown by
                // the gallery import on Windows is dismissed.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Uses the same column and height rules as the other overload, but marks nothing as
        /// checked. It also shows the slNoPhotos placeholder only when the list is empty. Called
        /// from the constructor when no draft exists and after the check-all toggle.
        /// </summary>
        public void GetIssueDraftMediaByDraftId(List<invphoto> invphotos)
        {
            try
            {
                if (invphotos != null)
                {
                    double rows = 0d;
                    double columns = 0d;

                    if (App.ScreenWidth > App.ScreenHeight)
                    {
                        if (Device.OS == TargetPlatform.iOS)
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                columns = 9;
                            }
                            else
                            {
                                columns = 6;
                            }
                        }
                        else
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                columns = 8;
                            }
                            else
                            {
                                columns = 5;
                            }
                        }
                    }
                    else
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            columns = 6;
                        }
                        else
                        {
                            columns = 3;
                        }
                    }
                    rows = Math.Ceiling(Convert.ToDouble(invphotos.Count) / columns);
                    flvItemPhotos.HeightRequest = rows * 110;
                    flvItemPhotos.FlowItemsSource = invphotos.ToList();

                    if (invphotos.Count > 0)
                    {
                        slNoPhotos.IsVisible = false;
                    }
                    else
                    {
                        slNoPhotos.IsVisible = true;
                    }
                }
                else
                {
                    flvItemPhotos.FlowItemsSource = invphotos;
                    flvItemPhotos.HeightRequest = invphotos.Count;
                    slNoPhotos.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public void GetCustomCameraByType()
        {
            try
            {
                // Only the exact text "1" turns the flag on. If the setting is missing, the flag
                // keeps its previous value, which starts as false.
                var settings = settingsService.GetSettingByName(Utility.Settings.UseCustomCamera.ToString());
                if (settings != null)
                {
                    isUseCustomCamera = settings.sValue == "1" ? true : false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region Events
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Holds no resources of its own; disposing only forces a full garbage collection.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Flips the check-all box and copies the new state to the footer's visibility and to both
        /// check flags of every photo. The grid is then rebuilt so the item templates show the new
        /// flags. For example, tapping while the box is unchecked checks it, shows the footer and
        /// marks every photo for inclusion.
        /// </summary>
        private void btnIncludePhoto_Tapped(object sender, EventArgs e)
        {
            try
            {
                bool isCheck = false;
                if (imgCheckAll.IsChecked)
                {
                    imgCheckAll.IsChecked = isCheck = grdFooter.IsVisible = false;
                }
                else
                {
                    imgCheckAll.IsChecked = isCheck = grdFooter.IsVisible = true;
                }

                foreach (var issueMedia in invphotos)
                {
                    issueMedia._IsCheckPhoto = isCheck;
                    issueMedia.IsCheckPhoto = isCheck;
                }
                GetIssueDraftMediaByDraftId(invphotos);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Depends on the item template's layout: an ExtGrid whose first child is a Frame, whose
        /// content is a Grid holding the check overlay as its second child. If the template
        /// changes, these casts fail and the error is shown to the user. Only _IsCheckPhoto is
        /// toggled here, and that is the flag SaveIssueDraft reads to choose the photos to link.
        /// </summary>
        private void BtnImage_SinglePress(object sender, EventArgs e)
        {
            try
            {
                ExtGrid extGrid = (ExtGrid)sender;
                Frame frame = extGrid.Children.FirstOrDefault() as Frame;
                Grid grid = frame.Content as Grid;
                StackLayout imgCheck = grid.Children[1] as StackLayout;
                invphoto photos = extGrid.BindingContext as invphoto;

                if (photos._IsCheckPhoto)
                {
                    photos._IsCheckPhoto = false;
                    imgCheck.IsVisible = false;
                }
                else
                {
                    photos._IsCheckPhoto = true;
                    imgCheck.IsVisible = true;
                }

                // The check-all box ends up checked only when no entry in issueDraftMedias has
                // _IsCheckPhoto false.
                var allPhotos = issueDraftMedias.ToList().Where(r => r._IsCheckPhoto == false).ToList();
                if (allPhotos.Count() > 0)
                {
                    imgCheckAll.IsChecked = false;
                }
                else
                {
                    imgCheckAll.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private async void btnCamera_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnCamera = (StackLayout)sender;

                // A short pulse: the button scales up to 1.1 and back to 1, 100 ms each way,
                // before any work starts.
                await btnCamera.ScaleTo(1.1, 100, Easing.Linear);
                await btnCamera.ScaleTo(1, 100, Easing.Linear);

                // The draft is saved first so issueDraftId is set before any photo is stored
                // against it; a validation failure stops here with the message already shown.
                if (SaveIssueDraft())
                {
                    // All three capabilities must be reported, including video capture, or an
                    // alert is shown and nothing else happens.
                    if (!CrossMedia.Current.IsCameraAvailable ||
                         !CrossMedia.Current.IsTakePhotoSupported ||
                         !CrossMedia.Current.IsTakeVideoSupported)
                    {
                        await DisplayAlert(Resource.ResourceMessage.notification, Resource.ResourceMessage.noCamera, "OK");
                        return;
                    }

                    var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                    var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);

                    // Camera and storage permissions are requested together, but only when camera
                    // permission is not already granted.
                    if (cameraStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera, Plugin.Permissions.Abstractions.Permission.Storage);
                        cameraStatus = results[Plugin.Permissions.Abstractions.Permission.Camera];
                        storageStatus = results[Plugin.Permissions.Abstractions.Permission.Storage];
                    }

                    // The camera status is queried again from the plugin. If it is not granted,
                    // Android users get a toast first, and on every platform the app settings
                    // screen is opened.
                    if (await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera) == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        //Call the camera service only if it is granted

                        if (cameraStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                        {
                            // With the flag false, the app's own FixFloIssueCameraPage is pushed
                            // with the inventory and draft ids. Its isRefresh event rebuilds the
                            // grid and scrolls to the footer.
                            if (isUseCustomCamera == false)
                            {
                                FixFloIssueCameraPage FixFloCameraPage = new FixFloIssueCameraPage(inventoryId, issueDraftId);
                                this.Navigation.PushAsync(FixFloCameraPage);
                                FixFloCameraPage.isRefresh += (s1, e1) =>
                                {
                                    GetIssueDraftMediaByDraftId(inventoryId, ItemId ?? 0);
                                    scrContent.ScrollToAsync(grdFooter, ScrollToPosition.End, false);
                                };
                            }
                            else
                            {
                                MediaFile file = new MediaFile("", null);

                                // Asks the plugin for a small photo at compression quality 100,
                                // from the rear camera.
                                var options = new StoreCameraMediaOptions()
                                {
                                    PhotoSize = PhotoSize.Small,
                                    CompressionQuality = 100,
                                    DefaultCamera = CameraDevice.Rear
                                };

                                MediaFile mediafile = await CrossMedia.Current.TakePhotoAsync(options);

                                if (mediafile != null)
                                {
                                    byte[] imageBytes;
                                    // The rotated image stream is copied into a byte array, which
                                    // is then stamped and stored with the file's path and the
                                    // current time before the grid is refreshed.
                                    var stream = mediafile.GetStreamWithImageRotatedForExternalStorage();
                                    using (var memoryStream = new MemoryStream())
                                    {
                                        stream.CopyTo(memoryStream);
                                        imageBytes = memoryStream.ToArray();
                                        file.Dispose();
                                    }

                                    ProcessPhoto(imageBytes, mediafile.Path, DateTime.Now);
                                    GetIssueDraftMediaByDraftId(inventoryId, ItemId ?? 0);
                                    scrContent.ScrollToAsync(grdFooter, ScrollToPosition.End, false);
                                    mediafile.Dispose();
                                }
                            }
                        }
                        else
                        {
                            Common.DisplayInfoMessage(Resource.ResourceMessage.strPermissionDenied);
                        }
                    }
                    else
                    {
                        if (Device.OS == TargetPlatform.Android)
                        {
                            DependencyService.Get<IToastMessage>().LongAlert(Resource.ResourceMessage.strNoCamPermission);
                        }
                        CrossPermissions.Current.OpenAppSettings();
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
        /// On iOS and Android, the picked images arrive later through the "Photos" message. On
        /// Windows, they are returned directly by the awaited OpenGalleryWindow call. Both paths
        /// stamp and store each image through ProcessPhoto, then rebuild the grid.
        /// </summary>
        private async void btnGallary_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnGallary = (StackLayout)sender;
                await btnGallary.ScaleTo(1.1, 100, Easing.Linear);
                await btnGallary.ScaleTo(1, 100, Easing.Linear);
                if (SaveIssueDraft())
                {
                    List<ImageDetails> list = new List<ImageDetails>();
                    if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
                    {
                        // On iOS and Android the picked photos come back in the "Photos" message,
                        // taken once (as EditItemTemplatePhotoPage does) and stored as on Windows.
                        MessagingCenter.Unsubscribe<App, List<ImageDetails>>(this, "Photos");
                        MessagingCenter.Subscribe<App, List<ImageDetails>>(this, "Photos", (s1, arg) =>
                        {
                            // An empty batch leaves the subscription in place, so a later message
                            // can still deliver photos.
                            if (arg.Count() > 0)
                            {
                                foreach (var item in arg)
                                {
                                    ProcessPhoto(item.image, item.imgPath, item.takenDate);
                                }
                                isRefresh = false;
                                GetIssueDraftMediaByDraftId(inventoryId, ItemId ?? 0);
                                MessagingCenter.Unsubscribe<App, List<ImageDetails>>(this, "Photos");
                            }
                        });
                        await DependencyService.Get<IMediaService>().OpenGallery(0, inventoryId);
                    }
                    else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
                    {
                        // On this path the loading dialog is shown before the gallery opens and is
                        // hidden in the finally block.
                        UserDialogs.Instance.ShowLoading("Loading..");
                        List<ImageDetails> imgDetails = await DependencyService.Get<IMediaService>().OpenGalleryWindow();
                        if (imgDetails.Count() > 0)
                        {
                            foreach (var item in imgDetails.ToList())
                            {
                                ProcessPhoto(item.image, item.imgPath, item.takenDate);
                            }
                            isRefresh = false;
                            GetIssueDraftMediaByDraftId(inventoryId, ItemId ?? 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// On success, a success message is shown and the page is popped. On failure the page stays
        /// open, because SaveIssueDraft has already shown the reason.
        /// </summary>
        private async void btnSaveItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnSave = (StackLayout)sender;
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.Linear);

                if (SaveIssueDraft())
                {
                    Common.DisplaySuccessMessage(Resource.ResourceMessage.strIssueDraftAdded, 2);
                    this.Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion

        #region Common Methods
        /// <summary>
        /// Checks run in order: exported report, then title, then note. The first one that fails
        /// shows its message and returns false. IsNullOrWhiteSpace also covers the null and empty
        /// cases.
        /// </summary>
        public bool SaveIssueDraft()
        {
            bool isSave = false;
            try
            {
                if (isExported)
                {
                    Common.DisplayInfoMessage(Resource.ResourceMessage.rptNotEdited);
                    return false;
                }

                if (string.IsNullOrEmpty(txtIssueTitle.Text) || string.IsNullOrWhiteSpace(txtIssueTitle.Text))
                {
                    Common.DisplayErrorMessage(Resource.ResourceMessage.requiredIssueTitle);
                    return false;
                }
                if (string.IsNullOrEmpty(txtIssueNote.Text) || string.IsNullOrWhiteSpace(txtIssueNote.Text))
                {
                    Common.DisplayErrorMessage(Resource.ResourceMessage.requiredIssueNote);
                    return false;
                }

                // The draft is built from the text boxes and the current id, so an existing row is
                // overwritten with whatever is typed now.
                var draftIssue = new IssueDraft
                {
                    InventoryId = inventoryId,
                    IssueTitle = txtIssueTitle.Text,
                    FaultNotes = txtIssueNote.Text,
                    Id = issueDraftId,
                    ItemId = ItemId ?? 0
                };

                // Storing the id returned by the insert makes later calls update the same row. For
                // example, a first camera tap inserts the draft and gets id 12; pressing Save
                // afterwards updates row 12.
                if (issueDraftId > 0)
                {
                    draftService.UpdateIssueDraft(draftIssue);
                }
                else
                {
                    issueDraftId = draftService.InsertIssueDraft(draftIssue);
                }

                if (issueDraftId > 0)
                {
                    // Only _IsCheckPhoto decides inclusion; each checked photo is linked to the
                    // draft through its invphoto id.
                    var includePhotos = invphotos.Where(x => x._IsCheckPhoto).ToList();
                    if (includePhotos.Count > 0)
                    {
                        // Any checked photo makes the old links to the item's photos get deleted
                        // first, so the new set replaces the old one rather than adding to it; the
                        // draft's own camera and gallery shots stay. If no photo is checked, the
                        // existing links are left as they are, so unchecking every photo does not
                        // clear them.
                        new Services.SectionItemService().DeleteDraftMedia(inventoryId, ItemId); // Delete Old links
                    }
                    foreach (var includePhoto in includePhotos)
                    {
                        SavePhotos(includePhoto.itemPhoto, includePhoto.id);
                    }
                }

                // Success means the draft has a positive id. Any exception is logged and shown,
                // and false is returned.
                return issueDraftId > 0 ? true : false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return isSave;
            }
        }

        /// <summary>
        /// Stamps text onto the image using its path and optional taken date, then stores the
        /// resulting bytes as a new media row of the current draft. Errors are shown but not
        /// written to the log file.
        /// </summary>
        public async Task ProcessPhoto(byte[] imageBytes, string imagePath, DateTime? takenDate = null)
        {
            try
            {
                // The stamped photo is stored as a media row of the current draft, as the
                // FixFlo camera page stores its shots.
                var photoBytes = await PhotoProcessing.DrawTextOnImage(imageBytes, imagePath, takenDate);
                draftService.InsertIssueDraftMedia(new IssueDraftMedia { InventoryId = inventoryId, IssueDrafId = issueDraftId, EncodedByte = photoBytes });
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Unlike ProcessPhoto, this stores no image bytes. The row only references an existing
        /// inventory photo by InvPhotoId, tied to the current draft and inventory.
        /// </summary>
        public void SavePhotos(byte[] itemPhoto, int invPhotoId)
        {
            try
            {
                var issueDraftMedia = new IssueDraftMedia
                {
                    InventoryId = inventoryId,
                    IssueDrafId = issueDraftId,
                    InvPhotoId = invPhotoId
                };
                draftService.InsertIssueDraftMedia(issueDraftMedia);
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        #endregion
    }
}
