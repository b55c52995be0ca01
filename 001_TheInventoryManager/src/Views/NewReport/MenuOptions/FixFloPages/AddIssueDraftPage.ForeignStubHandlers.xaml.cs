	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddIssueDraftPage : ContentPage, IDisposable
	{
		/// <summary>
		/// Photos added on this page, in capture order. Only groupPhotos appends to it, and nothing
		/// here removes an entry.
		/// </summary>
		private List<GalleryPhoto> galleryphotos = new List<GalleryPhoto>();
            var photoTemplate = new PhotoColumnTemplate();
            photoTemplate.root = this;
            flvItemPhotos.FlowColumnTemplate = new DataTemplate(photoTemplate.LoadDataTemplate);
        #region Save Issue Draft btn Clicked
        async private void btnSaveItem_Clicked(object sender, EventArgs e)
        {
            await App.Current.MainPage.DisplayAlert("Save", "Save Clicked", "ok");
        }
        #endregion

        #region Cam & Gallary btn clicked
        async private void btnCamera_Clicked(object sender, EventArgs e)
        {
            // 2048 is passed as a size to Capture. Each result arrives in groupPhotos, which
            // resizes it again.
            await CapturePhotoUtils.Capture(PictureSource.Camera, 2048, groupPhotos);
        }

        async private void btnGallary_Clicked(object sender, EventArgs e)
        {
            await CapturePhotoUtils.Capture(PictureSource.Gallery, 2048, groupPhotos);
        } 
        #endregion

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            // The page is assumed to be shown modally, since it pops the modal stack of the main
            // page. The returned task is not awaited.
            App.Current.MainPage.Navigation.PopModalAsync();
        }

        #region Dictionary Tap & Include photo tapped
        async private void btnDictionary_Tapped(object sender, EventArgs e)
        {
            await App.Current.MainPage.DisplayAlert("click", "Click", "ok");
        }
        int num = 0;
        private void btnIncludePhoto_Tapped(object sender, EventArgs e)
        {
            // Cycles 0 → 1 → 0 on each tap; num mirrors imgCheckAll.IsChecked. The checkbox is
            // disabled, so this tap on the whole row is the only way the flag changes.
            if (num == 0)
            {
                imgCheckAll.IsChecked = true;
                num = 1;
            }
            else if (num == 1)
            {
                imgCheckAll.IsChecked = false;
                num = 0;
            }
        } 
        #endregion

        #region Save Fixflo Photo
        /// <summary>
        /// Callback handed to CapturePhotoUtils.Capture for each chosen or taken photo. It is async
        /// void, so any failure must be caught here; otherwise it would escape to the UI thread.
        /// </summary>
        async private void groupPhotos(GalleryPhoto groupedPhotos)
        {
            try
            {
                // The photo enters the in-memory list before the resize and the draft record. If
                // either of those throws, the list still holds it while storage may not.
                galleryphotos.Add(groupedPhotos);
                // Resized to 1400 by 1024 after the capture at 2048. The Id links the stored
                // "Photo" copy to the draft photo record.
                AppHelper.ProcessResizeImage(1400, 1024, Id: groupedPhotos.Id, Source: groupedPhotos.Source, StorageName: "Photo");
                IssueDraftManager.AddIssueDraftPhoto(groupedPhotos.Id, groupedPhotos.BreakdownId);
            }
            catch (Exception ex)
            {
                // Shows the exception text to the user instead of failing silently; the photo
                // stays in galleryphotos.
                await App.Current.MainPage.DisplayAlert("Save", "Group Photos " + ex.Message, "ok");
            }
        } 
        #endregion
    }
}
