using System;
using System.Collections.Generic;
using System.IO;
using TheInventoryManager.Extention;
using TheInventoryManager.Services;
using BaseEntity = TheInventoryManager.Services.BaseEntity;
        #region VARIABLE DECLARATION
        private List<PhotoModel> _Photo = new List<PhotoModel>();
        private int intreportAutoId;
        private int intmenuAutoId;
        private bool isSA_EditReport;
        private bool isCheckAll;
        bool isLandscapeMode;
        bool isOnBackBtn;
        private int intPhotoCount;
        int intCurrentPhotoCounter;
        int intSelectedPhotoCounter;
        #endregion

        #region CONTRUCTOR
        /// <summary>
        /// ReportAutoId and the menu key identify which stored photos this page loads and which ids
        /// new photos receive.
        /// </summary>
        public SmockAlarmPhotoPage(int ReportAutoId, bool isEdit, string strMenuKey)
        {
            InitializeComponent();
            Title = "Photos";
            this.intreportAutoId = ReportAutoId;
            this.isSA_EditReport = isEdit;
            isLandscapeMode = false;

            // When several menus of this report share the key, the last match wins. When none
            // match, intmenuAutoId stays 0, and the photo query then matches menu id 0.
            var menusList = App.Database.GetMenues().ToList();
            var menuListData = menusList.Where(x => x.ReportId == ReportAutoId).ToList();

            foreach (var menudata in menuListData)
            {
                if (menudata.MenuKey == strMenuKey)
                {
                    intmenuAutoId = menudata.Id;
                }
            }
        }

        #endregion
                FlowColumnTemplate = new DataTemplate(LoadPhotoTemplate)
        #region NAVIGATION
        //method for handle the back navigation from titlebar
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            Browser_Back();
        }

        //method for handle the back navigation from hardware back key
        protected override bool OnBackButtonPressed()
        {
            return Browser_Back();
        }

        //method to handle the back navigation from hardware back key or titlebar back key
        private bool Browser_Back()
        {
            // Setting these flags before popping lets other screens see that this page was left
            // through back navigation.
            isOnBackBtn = true;
            App.backPressed = true;

            //block for release reference of BeforeAppearing method
            Application.Current.Resources.Remove("PhotoMenuKeyResource");

            Application.Current.Resources.Remove("PhotoReportKeyResource");

            // The pop is not awaited. The method returns true at once, so the hardware back press
            // is treated as handled and the platform does nothing further.
            Navigation.PopModalAsync(false);

            return true;
        }

        //method for handle title bar back action
        void btnBack_Tapped(object sender, EventArgs e)
        {
            try
            {
                App.backPressed = true;
                Navigation.PopAsync(false);
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region FUNCTIONALITY METHODS
        //method to toggle the row height of the photo list
        void GetData()
        {
            // The height alternates between 46 and 47, so each call always assigns a value
            // different from the current one.
            if (flvSA_Photos.RowHeight == 46)
            {
                flvSA_Photos.RowHeight = 47;
            }
            else
            {
                flvSA_Photos.RowHeight = 46;
            }
        }

        //method when page has appearing created
        protected override void OnAppearing()
        {
            try
            {
                // The counter is zeroed before the reload. The labels are written after
                // GetPhotoListData, so they show the counts it produced.
                intPhotoCount = 0;
                GetPhotoListData();
                lblPhotoCount.Text = intPhotoCount + " of " + intCurrentPhotoCounter;
                lblPhotoCount1.Text = intSelectedPhotoCounter + "";
                flvSA_Photos.FlowLastTappedItem = null;

                // With no photos, only the placeholder and Get Photo stay usable, and the title
                // drops its count.
                if (_Photo.Count == 0)
                {
                    btnGetPoto.IsEnabled = true;
                    slNoImage.IsVisible = true;
                    flvSA_Photos.IsVisible = false; //give visible false condition
                    frmDeletePhoto.IsVisible = false;
                    frmDeletePhoto1.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                    lblTitlebarText.Text = "Photos";
                    lblPhotoCount.Text = "0 of " + intCurrentPhotoCounter;
                }
                else
                {
                    btnGetPoto.IsEnabled = true;
                    slNoImage.IsVisible = false;
                    flvSA_Photos.IsVisible = true;
                    frmDeletePhoto.IsVisible = true;
                    frmDeletePhoto1.IsVisible = false;
                    stkSelectAll.IsVisible = true;
                    lblTitlebarText.Text = "Photos(" + intCurrentPhotoCounter + ")";
                    // Items source and tap command are set only when photos exist, so an empty
                    // list keeps the previous binding until the next reload clears it.
                    flvSA_Photos.FlowItemsSource = _Photo;
                    flvSA_Photos.FlowItemTappedCommand = new Command(Openphoto);
                    // Integer division sets two photos per row at 375 units each (a 360 tile plus
                    // 15 spacing). For example, 5 photos give (5 / 2) * 375 = 750, and a single
                    // photo gives 0.
                    flvSA_Photos.HeightRequest = (flvSA_Photos.FlowItemsSource.Count / 2) * (360 + 15);
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("InventoryManagerApp", ex.ToString(), "OK");
            }
        }

        //method to toggle the selection of the tapped photo
        async void Openphoto()
        {
            try
            {
                if (flvSA_Photos.FlowLastTappedItem != null)
                {
                    PhotoModel SelectedData = flvSA_Photos.FlowLastTappedItem as PhotoModel;

                    // During a started HSRADF report, tapping a photo takes a separate path from
                    // the normal toggle below.
                    if (App.strReportType == Constants.strTypeHSRADF && App.blnIsReportStart)
                    {
                        foreach (var photodata in _Photo)
                        {
                            if (photodata.Isselectfile)
                            {
                                photodata.Isselectfile = true;
                                SelectedData.Isselectfile = false;
                                lblPhotoCount.Text = photodata.Autoid + " of " + intCurrentPhotoCounter;
                                lblPhotoCount1.Text = intSelectedPhotoCounter + "";
                                photodata.IsselectfileNew = true;
                                SelectedData.IsselectfileNew = true;
                            }
                        }
                    }
                    else
                    {
                        // The count label shows the tapped photo's Autoid out of the total count.
                        lblPhotoCount.Text = SelectedData.Autoid + " of " + intCurrentPhotoCounter;

                        foreach (var holder in _Photo)
                        {
                            if (holder.Autoid != SelectedData.Autoid && holder.Isselectfile == true && holder.IsToDelete == false)
                            {
                                // The tile is found by its position in FlowItemsSource, not by
                                // its Autoid.
                                holder.Isselectfile = false;
                                ((PhotoModel)(flvSA_Photos.FlowItemsSource)[flvSA_Photos.FlowItemsSource.IndexOf(holder)]).Isselectfile = false;
                            }
                        }

                        // Tapping toggles the selection of the tapped photo, after any other
                        // selected photo that is not flagged for deletion has been cleared above.
                        if (SelectedData.Isselectfile == true)
                        {
                            SelectedData.Isselectfile = false;
                        }
                        else
                        {
                            SelectedData.Isselectfile = true;
                        }

                        ((PhotoModel)(flvSA_Photos.FlowItemsSource)[flvSA_Photos.FlowItemsSource.IndexOf(SelectedData)]).IsToDelete = false;

                        if (SelectedData.Isselectfile == true)
                        {
                            for (int i = 0; i < flvSA_Photos.FlowItemsSource.Count; i++)
                            {
                                // Matching is done on KeyPhoto, not on the object reference, so
                                // every list entry that shares the tapped photo's key follows its
                                // new selection state.
                                if (((PhotoModel)(flvSA_Photos.FlowItemsSource)[Convert.ToInt32(i)]).KeyPhoto.ToString() == SelectedData.KeyPhoto.ToString())
                                {
                                    ((PhotoModel)(flvSA_Photos.FlowItemsSource)[i]).Isselectfile = true;
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < flvSA_Photos.FlowItemsSource.Count; i++)
                            {
                                if (((PhotoModel)(flvSA_Photos.FlowItemsSource)[Convert.ToInt32(i)]).KeyPhoto.ToString() == SelectedData.KeyPhoto.ToString())
                                {
                                    ((PhotoModel)(flvSA_Photos.FlowItemsSource)[i]).Isselectfile = false;
                                }
                            }
                        }

                        // IsselectfileNew is set on every handled tap.
                        SelectedData.IsselectfileNew = true;

                        lblPhotoCount1.Text = intSelectedPhotoCounter + "";
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("InventoryManagerApp", ex.ToString(), "OK");
            }
        }

        //method to check all or uncheck all the photos
        private void btnSelectAll_Tapped(object sender, EventArgs e)
        {
            try
            {
                // During a started HSRADF report, the icon and the per-photo flags move in
                // opposite directions: the checked icon goes with Isselectfile false. Elsewhere,
                // the checked icon goes with Isselectfile true.
                if (App.strReportType == Constants.strTypeHSRADF && App.blnIsReportStart)
                {
                    if (isCheckAll == true)
                    {
                        isCheckAll = false;
                        imgCheckAll.Source = "icon_UnCheckAns.png";

                        foreach (var photodata in _Photo)
                        {
                            photodata.Isselectfile = true;
                            photodata.IsToDelete = false;
                            photodata.IsselectfileNew = true;
                        }
                    }
                    else
                    {
                        isCheckAll = true;
                        imgCheckAll.Source = "icon_CheckAns.png";

                        foreach (var photodata in _Photo)
                        {
                            photodata.Isselectfile = false;
                            photodata.IsToDelete = false;
                            photodata.IsselectfileNew = true;
                        }
                    }

                    // The selected counter is zeroed in both states, so its label reads 0 after
                    // any Select All tap.
                    intSelectedPhotoCounter = 0;

                    lblPhotoCount1.Text = intSelectedPhotoCounter + "";
                }
                else
                {
                    if (isCheckAll == true)
                    {
                        isCheckAll = false;
                        imgCheckAll.Source = "icon_UnCheckAns.png";

                        foreach (var photodata in _Photo)
                        {
                            photodata.Isselectfile = false;
                            photodata.IsToDelete = false;
                            photodata.IsselectfileNew = true;
                        }


                    }
                    else
                    {
                        isCheckAll = true;

                        imgCheckAll.Source = "icon_CheckAns.png";

                        foreach (var photodata in _Photo)
                        {
                            photodata.Isselectfile = true;
                            photodata.IsToDelete = false;
                            photodata.IsselectfileNew = true;
                        }


                    }

                    intSelectedPhotoCounter = 0;

                    lblPhotoCount1.Text = intSelectedPhotoCounter + "";
                }
            }
            catch (Exception ex)
            {
            }
        }

        //method for click on the get photos from camera
        private async void btnGetPoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await Utils.CheckPermission())
                {
                    string action = await DisplayActionSheet("Upload Images from:", "Close", Constants.strDeleteAl, Constants.fromPhotos, Constants.fromCamera);

                    // The button stays disabled while the chosen action runs. Every branch below,
                    // and the outer catch, sets it back to enabled.
                    btnGetPoto.IsEnabled = false;

                    if (action == Constants.fromCamera)
                    {

                        await CrossMedia.Current.Initialize();

                        // The location is asked for only while the app-wide value is empty, and
                        // then it is reused for every later photo. Dismissing the sheet returns
                        // null, which leaves the value empty, so the photo is stored with an empty
                        // location.
                        if (App.strSALocSelected == "")
                        {

                            var profileSelection = await Application.Current.MainPage.DisplayActionSheet(Constants.actSelLoc, null, null, Constants.srListOSA.ToArray());

                            if (profileSelection != null)
                            {
                                App.strSALocSelected = profileSelection;
                            }

                        }

                        var options = new StoreCameraMediaOptions
                        {
                            Directory = "InspectionPhoto",
                            Name = Constants.photoPath + BaseEntity.Guid + ".jpg",
                            SaveToAlbum = true,
                            PhotoSize = PhotoSize.Medium,
                            MaxWidthHeight = 1100,
                            CompressionQuality = 30
                        };

                        var container = await CrossMedia.Current.TakePhotoAsync(options);

                        // TakePhotoAsync returns null when the user backs out of the camera. The
                        // placeholder is then shown again only if the list is still empty.
                        if (null == container)
                        {
                            if (flvSA_Photos.FlowItemsSource == null || flvSA_Photos.FlowItemsSource.Count == 0)
                            {
                                btnGetPoto.IsEnabled = true;
                                slNoImage.IsVisible = true;
                            }
                            else
                            {
                                btnGetPoto.IsEnabled = true;
                                slNoImage.IsVisible = false;
                            }

                            return;
                        }
                        else
                        {
                            if (flvSA_Photos.FlowItemsSource == null || flvSA_Photos.FlowItemsSource.Count == 0)
                            {
                                btnGetPoto.IsEnabled = false;
                                slNoImage.IsVisible = false;
                            }
                        }

                        var msgUpload = App.stkResources.FirstOrDefault(p => p.strKeyword == Constants.lblMsgUploadPhoto).strTranslationText1;
                        UserDialogs.Instance.ShowLoading(msgUpload, MaskType.Gradient);

                            // Only files that are not already under the report location are
                            // resized and copied. The container path is then pointed at the copy,
                            // so later steps read the resized file.
                            if (!container.Path.Contains(App.strReportLocation))
                            {
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    // On iOS the image is resized with ResizeImageRelease and
                                    // encoded as JPEG at quality 70.
                                    using (var sourceImage = SKBitmap.Decode(container.Path))
                                    {
                                        string destinationPath = Constants.photoPath + BaseEntity.Guid + ".jpg";
                                        using (var image = SKImage.FromBitmap(Extensions.ResizeImageRelease(sourceImage, CaptureimageCanvas, container.Path)))
                                        using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 70))

                                        using (var stream = File.OpenWrite(destinationPath))
                                        {
                                            data.SaveTo(stream);
                                        }

                                        container.Path = destinationPath;
                                    }
                                }
                                else
                                {
                                    // On other platforms the image is resized with ResizeImage and
                                    // encoded with SKImage.Encode() defaults, which SkiaSharp
                                    // writes as PNG, although the file is given a .jpg name.
                                    using (var sourceImage = SKBitmap.Decode(container.Path))
                                    {
                                        string destinationPath = Constants.photoPath + BaseEntity.Guid + ".jpg";
                                        using (var image = SKImage.FromBitmap(Extensions.ResizeImage(sourceImage, CaptureimageCanvas, container.Path)))
                                        using (var data = image.Encode())

                                        using (var stream = File.OpenWrite(destinationPath))
                                        {
                                            data.SaveTo(stream);
                                        }

                                        container.Path = destinationPath;
                                    }
                                }
                            }

                        // The next photo key is the largest KeyPhoto in the table plus one.
                        // Convert.ToInt32 reads the value in the int range.
                        int intkeyid = Convert.ToInt32(SQLiteHelper.SelectMaxValue(Constants.tblPhoto, DbColumnNames.KeyPhoto)) + 1;

                        // The new auto id follows the largest auto id among the listed photos.
                        int intAutoId = _Photo.Select(p => Convert.ToInt32(p.Autoid)).DefaultIfEmpty(0).Max();

                        // The first-photo branch wraps its work in try/finally, so the loader is
                        // hidden and the button is re-enabled even if building the photo or
                        // showing the dialog throws.
                        if (flvSA_Photos.FlowItemsSource == null || flvSA_Photos.FlowItemsSource.Count == 0)
                        {
                            intAutoId = intAutoId + 1;

                            // A key of 0 would mean the max query returned -1. In that case
                            // nothing is added and only the loader is hidden.
                            if (intAutoId != 0 && intkeyid != 0)
                            {
                                try
                                {
                                    PhotoModel photopathclass = new PhotoModel();
                                    photopathclass.strImage = container.Path;
                                    photopathclass.bytImage = App.objClsToByteArray.ConvertToByteArray(container.Path, true); ;
                                    photopathclass.intAutoId = intAutoId;
                                    photopathclass.intKeyPhoto = intkeyid;
                                    photopathclass.intPhoto_Id = intAutoId;
                                    photopathclass.isselectfile = false;
                                    photopathclass.isToDelete = false;
                                    photopathclass.intReportAutoId = intreportAutoId;
                                    photopathclass.blnIsTakenOnDevice = true;
                                    photopathclass.isToDownLoadNew = false;
                                    photopathclass.intMenuAutoId = intmenuAutoId;
                                    photopathclass.blnIsReportUploaded = false;
                                    // The file names combine the report id and the auto id. For
                                    // example, report 12 with auto id 1 gives the prefix followed
                                    // by "12_1" and the JPEG extension.
                                    photopathclass.Name = Constants.strHSPhoto_ + intreportAutoId + "_" + intAutoId + Constants.strJpegExtension;
                                    photopathclass.strName = Constants.HSRADF_PHOTO + intreportAutoId + "_" + intAutoId + Constants.strJpegExtension;
                                    photopathclass.Location = App.strSALocSelected;
                                    // The reporting member id is filled with the location text.
                                    photopathclass.strReportingMemberId = photopathclass.Location;

                                    _Photo.Add(photopathclass);
                                    // The photo is stored in the photo table too, which the reload below reads.
                                    SQLiteHelper.Insert(Constants.tblPhoto, photopathclass);

                                    var strMsg = App.stkResources.FirstOrDefault(p => p.strKeyword == Constants.lblMsgDlt).strTranslationText1;
                                    var strNoBtn = App.stkResources.FirstOrDefault(p => p.strKeyword == Constants.btnNo).strTranslationText1;
                                    App.blnIsReportStart = true;

                                    bool answer = false;
                                    if (App.strReportType == Constants.strTypeHSRADF)
                                    {
                                        answer = await DisplayAlert(Constants.strHe_Sa_Ra_DfCap, strMsg, strYesBtn, strNoBtn);
                                        frmDeletePhoto.IsVisible = true;
                                        stkSelectAll.IsVisible = false;
                                    }
                                    else
                                    {
                                        answer = await DisplayAlert(strapplicationTitle, strMsg, strYesBtn, strNoBtn);
                                    }

                                    // A yes answer on an HSRADF report clears every selection and
                                    // swaps the delete frame for Select All. The flags are set
                                    // inside the loop, so with an empty list they would stay
                                    // unchanged.
                                    if (answer && App.strReportType == Constants.strTypeHSRADF)
                                    {
                                        foreach (var photodata in _Photo)
                                        {
                                            photodata.Isselectfile = false;
                                            stkSelectAll.IsVisible = true;
                                            frmDeletePhoto.IsVisible = false;
                                        }

                                        imgCheckAll.Source = "icon_UnCheckAns.png";
                                    }

                                    btnGetPoto.IsEnabled = true;

                                    // The reload clears _Photo and rebuilds it from the database,
                                    // so only rows stored in the photo table appear after this
                                    // call.
                                    GetPhotoListData();
                                }
                                catch (Exception ex)
                                {

                                }
                                finally
                                {
                                    // This check runs in the finally block, so the placeholder
                                    // state matches the reloaded list even when an exception was
                                    // swallowed above.
                                    if (flvSA_Photos.FlowItemsSource == null || flvSA_Photos.FlowItemsSource.Count == 0)
                                    {
                                        btnGetPoto.IsEnabled = true;
                                        slNoImage.IsVisible = true;
                                    }
                                    else
                                    {
                                        btnGetPoto.IsEnabled = true;
                                        slNoImage.IsVisible = false;
                                    }
                                    UserDialogs.Instance.HideLoading();
                                }
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                            }

                        }
                        else
                        {
                            // This path is for appending to a list that is not empty. It shows the
                            // dialog without the try/finally, so an exception here skips
                            // HideLoading and reaches the outer catch.
                            btnGetPoto.IsEnabled = false;

                            intAutoId = intAutoId + 1;

                            PhotoModel photopathclass = new PhotoModel();
                            photopathclass.strImage = container.Path;
                            photopathclass.bytImage = App.objClsToByteArray.ConvertToByteArray(container.Path, true);
                            photopathclass.intAutoId = intAutoId;
                            photopathclass.intKeyPhoto = intkeyid;
                            photopathclass.intPhoto_Id = intAutoId;
                            photopathclass.isselectfile = false;
                            photopathclass.isToDelete = false;
                            photopathclass.intReportAutoId = intreportAutoId;
                            photopathclass.blnIsTakenOnDevice = true;
                            photopathclass.isToDownLoadNew = false;
                            photopathclass.intMenuAutoId = intmenuAutoId;
                            photopathclass.blnIsReportUploaded = false;
                            photopathclass.Name = Constants.strHSPhoto_ + intreportAutoId + "_" + intAutoId + Constants.strJpegExtension;
                            photopathclass.strName = Constants.HSRADF_PHOTO + intreportAutoId + "_" + intAutoId + Constants.strJpegExtension;
                            photopathclass.Location = App.strSALocSelected;
                            photopathclass.strReportingMemberId = photopathclass.Location;

                            _Photo.Add(photopathclass);
                            SQLiteHelper.Insert(Constants.tblPhoto, photopathclass);


                            string strMsg = App.stkResources.FirstOrDefault(p => p.strKeyword == Constants.lblMsgDlt).strTranslationText1;

                            App.blnIsReportStart = true;
                            bool answer = await DisplayAlert(strapplicationTitle, strMsg, strYesBtn, strNoBtn);

                            // The same reset applies as in the first-photo branch: selections are
                            // cleared and the delete frame is replaced by Select All.
                            if (answer && App.strReportType == Constants.strTypeHSRADF)
                            {
                                foreach (var photodata in _Photo)
                                {
                                    photodata.Isselectfile = false;
                                    stkSelectAll.IsVisible = true;
                                    frmDeletePhoto.IsVisible = false;
                                }

                                imgCheckAll.Source = "icon_UnCheckAns.png";
                            }

                            btnGetPoto.IsEnabled = true;
                            GetPhotoListData();
                            UserDialogs.Instance.HideLoading();
                        }


                    }

                    if (action == Constants.fromPhotos)
                    {

                        var container = await CrossMedia.Current.PickPhotoAsync();

                        // PickPhotoAsync returns null when the user closes the picker without
                        // choosing a photo.
                        if (null == container)
                        {
                            if (flvSA_Photos.FlowItemsSource == null || flvSA_Photos.FlowItemsSource.Count == 0)
                            {
                                btnGetPoto.IsEnabled = true;
                                slNoImage.IsVisible = true;
                            }
                            else
                            {
                                btnGetPoto.IsEnabled = true;
                                slNoImage.IsVisible = false;
                            }

                            return;
                        }

                        //Show loader after selecting the photo 
                        UserDialogs.Instance.ShowLoading("Processing...", MaskType.Gradient);

                        // Only picked files that are not already under the report location are
                        // resized and copied. The container path is then pointed at the copy.
                        if (!container.Path.Contains(App.strReportLocation))
                        {
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                using (var sourceImage = SKBitmap.Decode(container.Path))
                                {
                                    string destinationPath = Constants.photoPath + BaseEntity.Guid + ".jpg";
                                    using (var image = SKImage.FromBitmap(Extensions.ResizeImageRelease(sourceImage, CaptureimageCanvas, container.Path)))
                                    using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 70))

                                    using (var stream = File.OpenWrite(destinationPath))
                                    {
                                        data.SaveTo(stream);
                                    }

                                    container.Path = destinationPath;
                                }
                            }
                            else
                            {
                                using (var sourceImage = SKBitmap.Decode(container.Path))
                                {
                                    string destinationPath = Constants.photoPath + BaseEntity.Guid + ".jpg";
                                    using (var image = SKImage.FromBitmap(Extensions.ResizeImage(sourceImage, CaptureimageCanvas, container.Path)))
                                    using (var data = image.Encode())

                                    using (var stream = File.OpenWrite(destinationPath))
                                    {
                                        data.SaveTo(stream);
                                    }

                                    container.Path = destinationPath;
                                }
                            }
                        }

                        // Picked photos ask for the location after the file has been copied,
                        // whereas camera photos ask before the camera opens. In both cases the
                        // value persists app-wide once it is chosen.
                        if (App.strSALocSelected == "")
                        {

                            var profileSelection = await Application.Current.MainPage.DisplayActionSheet(Constants.actSelLoc, null, null, Constants.srListOSA.ToArray());

                            if (profileSelection != null)
                            {
                                App.strSALocSelected = profileSelection;
                            }
                        }

                        int intkeyid = Convert.ToInt32(SQLiteHelper.SelectMaxValue(Constants.tblPhoto, DbColumnNames.KeyPhoto)) + 1;

                        int intAutoId = _Photo.Select(p => Convert.ToInt32(p.Autoid)).DefaultIfEmpty(0).Max();

                        if (flvSA_Photos.FlowItemsSource == null || flvSA_Photos.FlowItemsSource.Count == 0)
                        {
                            intAutoId = intAutoId + 1;

                            if (intkeyid != 0 && intAutoId != 0)
                            {
                                try
                                {
                                    PhotoModel photopathclass = new PhotoModel();
                                    photopathclass.strImage = container.Path;
                                    photopathclass.bytImage = App.objClsToByteArray.ConvertToByteArray(container.Path, true);
                                    photopathclass.intAutoId = intAutoId;
                                    photopathclass.intKeyPhoto = intkeyid;
                                    photopathclass.intPhoto_Id = intAutoId;
                                    photopathclass.isselectfile = false;
                                    photopathclass.isToDelete = false;
                                    photopathclass.intReportAutoId = intreportAutoId;
                                    photopathclass.blnIsTakenOnDevice = true;
                                    photopathclass.isToDownLoadNew = false;
                                    photopathclass.intMenuAutoId = intmenuAutoId;
                                    photopathclass.blnIsReportUploaded = false;
                                    photopathclass.Name = Constants.strHSPhoto_ + intreportAutoId + "_" + intAutoId + Constants.strJpegExtension;
                                    photopathclass.strName = Constants.HSRADF_PHOTO + intreportAutoId + "_" + intAutoId + Constants.strJpegExtension;
                                    photopathclass.Location = App.strSALocSelected;
                                    photopathclass.strReportingMemberId = photopathclass.Location;

                                    _Photo.Add(photopathclass);
                                    SQLiteHelper.Insert(Constants.tblPhoto, photopathclass);


                                    var strMsg = App.stkResources.FirstOrDefault(p => p.strKeyword == Constants.lblMsgDlt).strTranslationText1;
                                    var strNoBtn = App.stkResources.FirstOrDefault(p => p.strKeyword == Constants.btnNo).strTranslationText1;
                                    App.blnIsReportStart = true;

                                    bool answer = false;
                                    if (App.strReportType == Constants.strTypeHSRADF)
                                    {
                                        answer = await DisplayAlert(Constants.strHe_Sa_Ra_DfCap, strMsg, strYesBtn, strNoBtn);
                                        frmDeletePhoto.IsVisible = true;
                                        stkSelectAll.IsVisible = false;
                                    }
                                    else
                                    {
                                        answer = await DisplayAlert(strapplicationTitle, strMsg, strYesBtn, strNoBtn);
                                    }

                                    if (answer && App.strReportType == Constants.strTypeHSRADF)
                                    {
                                        foreach (var photodata in _Photo)
                                        {
                                            photodata.Isselectfile = false;
                                            stkSelectAll.IsVisible = true;
                                            frmDeletePhoto.IsVisible = false;
                                        }

                                        imgCheckAll.Source = "icon_UnCheckAns.png";
                                    }

                                    btnGetPoto.IsEnabled = true;
                                    GetPhotoListData();
                                }
                                catch (Exception ex)
                                {

                                }
                                finally
                                {
                                    if (flvSA_Photos.FlowItemsSource == null || flvSA_Photos.FlowItemsSource.Count == 0)
                                    {
                                        btnGetPoto.IsEnabled = true;
                                        slNoImage.IsVisible = true;
                                    }
                                    else
                                    {
                                        btnGetPoto.IsEnabled = true;
                                        slNoImage.IsVisible = false;
                                    }
                                    UserDialogs.Instance.HideLoading();
                                }
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                            }
                        }
                        else
                        {
                            btnGetPoto.IsEnabled = false;
                            intAutoId = intAutoId + 1;

                            PhotoModel photopathclass = new PhotoModel();
                            photopathclass.strImage = container.Path;
                            photopathclass.bytImage = App.objClsToByteArray.ConvertToByteArray(container.Path, true);
                            photopathclass.intAutoId = intAutoId;
                            photopathclass.intKeyPhoto = intkeyid;
                            photopathclass.intPhoto_Id = intAutoId;
                            photopathclass.isselectfile = false;
                            photopathclass.isToDelete = false;
                            photopathclass.intReportAutoId = intreportAutoId;
                            photopathclass.blnIsTakenOnDevice = true;
                            photopathclass.isToDownLoadNew = false;
                            photopathclass.intMenuAutoId = intmenuAutoId;
                            photopathclass.blnIsReportUploaded = false;
                            photopathclass.Name = Constants.strHSPhoto_ + intreportAutoId + "_" + intAutoId + Constants.strJpegExtension;
                            photopathclass.strName = Constants.HSRADF_PHOTO + intreportAutoId + "_" + intAutoId + Constants.strJpegExtension;
                            photopathclass.Location = App.strSALocSelected;
                            photopathclass.strReportingMemberId = photopathclass.Location;

                            _Photo.Add(photopathclass);
                            SQLiteHelper.Insert(Constants.tblPhoto, photopathclass);


                            string strMsg = App.stkResources.FirstOrDefault(p => p.strKeyword == Constants.lblMsgDlt).strTranslationText1;

                            App.blnIsReportStart = true;

                            bool answer = await DisplayAlert(strapplicationTitle, strMsg, strYesBtn, strNoBtn);

                            if (answer && App.strReportType == Constants.strTypeHSRADF)
                            {
                                foreach (var photodata in _Photo)
                                {
                                    photodata.Isselectfile = false;
                                    stkSelectAll.IsVisible = true;
                                    frmDeletePhoto.IsVisible = false;
                                }

                                imgCheckAll.Source = "icon_UnCheckAns.png";
                            }

                            btnGetPoto.IsEnabled = true;
                            GetPhotoListData();
                            UserDialogs.Instance.HideLoading();
                        }
                    }
                    // Delete All acts only on photos flagged IsToDelete. Their files are removed
                    // first, and then each key's row is updated.
                    if (action == Constants.strDeleteAl)
                    {
                        if (_Photo.Count != 0)
                        {
                            bool answer = await DisplayAlert(strapplicationTitle, Constants.strWarningMsgDelete, strYesBtn, strNoBtn);

                            if (answer)
                            {
                                List<int> lstSelectedKeyID = new List<int>();

                                foreach (var data in _Photo)
                                {
                                    if (data.IsToDelete)
                                    {
                                        lstSelectedKeyID.Add(data.KeyPhoto);
                                        FileHelper.RemoveImageFromDirectory(data.PhotoUrl);
                                    }
                                }

                                foreach (int keyId in lstSelectedKeyID)
                                {
                                    // Each flagged key is passed to the update together with this
                                    // report's auto id.
                                    SQLiteHelper.Update(Constants.tblPhoto, DbColumnNames.Report_AutoId, intreportAutoId, Convert.ToInt32(keyId));
                                }

                                // The report's mode name is marked as an updated record only when
                                // the report table exists.
                                if (SQLiteHelper.TableExists(Constants.tblReport))
                                {
                                    SQLiteHelper.UpdateModelName(Constants.tblReport, DbColumnNames.ModeName, DbColumnNames.Report_AutoId, intreportAutoId, Constants.modUpdateRecord);
                                }

                                var strMsg = App.stkResources.FirstOrDefault(p => p.strKeyword == Constants.msgDelSucc).strTranslationText1;
                                await DisplayAlert(Constants.strapplicationTitle, strMsg, strOK);

                                App.blnIsReportStart = true;

                                GetPhotoListData();
                            }
                            else
                            {
                                // Declining returns here, so the Get Photo button is left disabled
                                // until the next OnAppearing or tap path re-enables it.
                                return;
                            }
                        }
                        else
                        {
                            string strMsg = App.stkResources.FirstOrDefault(p => p.strKeyword == Constants.msgNoPhoto).strTranslationText1;

                            await DisplayAlert(Constants.strapplicationTitle, strMsg, strOK);
                        }
                        btnGetPoto.IsEnabled = true;
                    }

                    if (action == Constants.lblCancel)
                    {
                        btnGetPoto.IsEnabled = true;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure in this handler, including a missing translation resource
                // (FirstOrDefault returning null), ends with only the button being re-enabled.
                btnGetPoto.IsEnabled = true;
            }
        }

        /// <summary>
        /// This handler deletes the photos flagged IsToDelete after confirmation, then resets the
        /// Select All state and the selected counter before reloading.
        /// </summary>
        async void btnDeletePhoto_Tapped(object sender, EventArgs e)
        {
            if (_Photo.Count != 0)
            {
                // Each FirstOrDefault(...).strTranslationText1 throws NullReferenceException when
                // the keyword is not in App.stkResources.
                string strDelAll = App.stkResources.FirstOrDefault(p => p.strKeyword == Constants.lblDelAl).strTranslationText1;

                var strMsg = App.stkResources.FirstOrDefault(p => p.strKeyword == Constants.msgDelPhoto).strTranslationText1;
                var strYes = App.stkResources.FirstOrDefault(p => p.strKeyword == Constants.btnYes).strTranslationText1;
                var strNo = App.stkResources.FirstOrDefault(p => p.strKeyword == Constants.btnNo).strTranslationText1;

                bool answer = await DisplayAlert(strapplicationTitle, strMsg, strYes, strNo);

                if (answer)
                {
                    // The loader is shown only after the user confirms, and it is hidden after the
                    // reload.
                    UserDialogs.Instance.ShowLoading();

                    List<int> lstSelectedKeyID = new List<int>();

                    foreach (var data in _Photo)
                    {
                        if (data.IsToDelete)
                        {
                            lstSelectedKeyID.Add(data.KeyPhoto);
                            FileHelper.RemoveImageFromDirectory(data.PhotoUrl);
                        }
                    }

                    foreach (int keyId in lstSelectedKeyID)
                    {
                        SQLiteHelper.Update(Constants.tblPhoto, DbColumnNames.Report_AutoId, intreportAutoId, Convert.ToInt32(keyId));
                    }

                    if (SQLiteHelper.TableExists(Constants.tblReport))
                    {
                        SQLiteHelper.UpdateModelName(Constants.tblReport, DbColumnNames.ModeName, DbColumnNames.Report_AutoId, intreportAutoId, Constants.modUpdateRecord);
                    }

                    App.blnIsReportStart = true;

                    isCheckAll = false;
                    imgCheckAll.Source = "icon_UnCheckAns.png";
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = true;
                    // The counter is cleared before the reload, and GetPhotoListData then recounts
                    // it.
                    intSelectedPhotoCounter = 0;

                    GetPhotoListData();

                    UserDialogs.Instance.HideLoading();
                }
                else
                {
                    return;
                }
            }
            else
            {
                string strMsg = App.stkResources.FirstOrDefault(p => p.strKeyword == Constants.msgNoPhoto).strTranslationText1;

                await DisplayAlert(Constants.strapplicationTitle, strMsg, strOK);
            }
        }
        //method to get the list photo the continous gallery
        private void GetPhotoListData()
        {
            try
            {
                // Both counters are recomputed from scratch on every reload, so the labels set
                // afterwards reflect only the database contents.
                intCurrentPhotoCounter = 0;
                intSelectedPhotoCounter = 0;
                // FlowItemsSource is the same list object as _Photo after OnAppearing, so the
                // binding is detached before that list is cleared and refilled.
                flvSA_Photos.FlowItemsSource = null;

                _Photo.Clear();
                savedreports = new List<PhotoModel>();

                // The ids are integers, so only digits are placed between the quotes in this
                // query. SQLite compares the quoted text against the integer columns using type
                // affinity.
                string strQuery = "SELECT * FROM " + Constants.tblPhoto + " WHERE " + DbColumnNames.MenuAutoId + " = '" + intmenuAutoId + "' AND " + DbColumnNames.ReportAutoId + " = '" + intreportAutoId + "'";
                savedreports = SQLiteHelper.GetPhoto(Constants.tblPhoto, strQuery);


                if (savedreports.Count != 0)
                {
                    foreach (var data in savedreports)
                    {
                        // When isCheckAll is set, every reloaded photo comes back unselected and
                        // the selected counter stays 0. Otherwise every photo comes back selected
                        // and each one is counted.
                        if (isCheckAll == true)
                        {
                            data.Isselectfile = false;
                            intSelectedPhotoCounter = 0;
                        }
                        else
                        {
                            data.Isselectfile = true;
                            intSelectedPhotoCounter++;
                        }

                        intCurrentPhotoCounter++;

                        // Reloaded items always start with the delete flag cleared and not
                        // uploaded. The location is copied into both location fields.
                        _Photo.Add(new PhotoModel
                        {
                            bytImage = data.bytImage,
                            strImage = data.PhotoUrl,
                            intAutoId = data.Autoid,
                            intKeyPhoto = data.KeyPhoto,
                            intPhoto_Id = data.Autoid,
                            isselectfile = data.Isselectfile,
                            isToDelete = false,
                            intReportAutoId = intreportAutoId,
                            blnIsTakenOnDevice = data.blnIsTakenOnDevice,
                            isToDownLoadNew = data.isToDownLoadNew,
                            intMenuAutoId = intmenuAutoId,
                            blnIsReportUploaded = false,
                            strLocation = data.strLocation,
                            Location = data.strLocation
                        });
                    }
                }
                else
                {
                    // When the report has no stored photos, the title loses its count here.
                    // OnAppearing sets the same text again.
                    lblTitlebarText.Text = "Photos";
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void CaptureimageCanvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {

        }
        #endregion
    }
}
