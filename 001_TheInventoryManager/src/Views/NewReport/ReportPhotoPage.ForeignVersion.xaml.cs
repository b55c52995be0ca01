    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportPhotoPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Model whose ModelItemSuggestions feed the initial load, the initial-report photo lookup
        /// and every canvas repaint.
        /// </summary>
        private Model ModelSelected { get; set; }
        public ReportPhotoPage(Model model)
        {
            // Runs first so that the named controls exist before InitialLoading works with the
            // page.
            InitializeComponent();
            this.ModelSelected = model;
            InitialLoading(this.ModelSelected.ModelItemSuggestions);
        }

        //refesh gallery
        private void UpdateDisplay(List<ReportPhoto> invPhotos)
        {
            flvItemPhotos.FlowItemsSource = invPhotos;

            // Clears the last tapped item and the tap command, resets the check-all icon to
            // unchecked and hides the select-all bar, so each gallery swap starts with no
            // selection UI shown.
            flvItemPhotos.FlowLastTappedItem = null;
            flvItemPhotos.FlowItemTappedCommand = null;
            imgCheckAll.Source = "icon_UnCheckAns.png";
            stkSelectAll.IsVisible = false;
        }
        private void btnBack_Clicked(object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        private void btnGetPoto_Clicked(object sender, System.EventArgs e)
        {
            LayoutAddNote.IsVisible = true;
            // If the current source is not a List<ReportPhoto>, the cast yields null and the
            // gallery is given a null source.
            var invPhotos = flvItemPhotos.FlowItemsSource as List<ReportPhoto>;
            UpdateDisplay(invPhotos);
        }

        private void BtnInitialReportPhoto_Clicked(object sender, EventArgs e)
        {
            //display inl
            var initialReports = ModelSelected.ModelItemSuggestions.Where(x => x.ItemID != null && x.ItemID != string.Empty).ToList();
            // With no suggestion carrying a non-empty ItemID, the user is told there is no photo
            // and the gallery stays as it is.
            if (initialReports == null || initialReports.Count == 0)
            {
                this.DisplayAlert("Info", "The initial report for current model doesn't have photo", "OK");
                return;
            }
            LayoutAddNote.IsVisible = false;
            var photoTitilebar = FunctionCommon.GetPhotoTitilebar(false);
            // Only the first matching suggestion is used, and its Line_ID picks the photos to
            // show.
            var invPhotos = UtilsPhoto.GetInvPhotoByRefIDMode(initialReports[0].Line_ID, photoTitilebar);
            //show photo inl
            UpdateDisplay(invPhotos);
        }

        private void CaptureimageCanvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            // Each paint pass redraws the capture canvas from the current model.
            CaptureimageCanvasUpdate(ModelSelected, ModelSelected.ModelItemSuggestions);
        }

        private void btnSelectAll_Tapped(object sender, EventArgs e)
        {
            // The flag flips even when the source is not a list, but the photos and icon change
            // only inside the check below.
            SelectedAllItems = !SelectedAllItems;
            if (flvItemPhotos.FlowItemsSource is List<ReportPhoto> invPhotos)
            {
                invPhotos.ForEach(x => x.IsSelected = SelectedAllItems);
                imgCheckAll.Source = SelectedAllItems ? "icon_CheckAns.png" : "icon_UnCheckAns.png";
                FlvGalleryRefesh();
            }
        }

        private void btnDeletePhoto_Tapped(object sender, EventArgs e)
        {
            var selectedPhotos = invPhotos.Where(x => x.IsSelected == true).ToList();
            if (selectedPhotos.Count == 0)
            {
                DisplayAlert("Info", "Please select photo to delete", "OK");
                return;
            }
            // A non-empty selection is passed on to AlertConfirm.
            AlertConfirm(selectedPhotos);
        }
    }
                FlowColumnTemplate = new DataTemplate(LoadPhotoTemplate)
