/*
 * Shows the files in a Dropbox folder listing and lets the user pick one image. When the popup
 * appears, it shows a loading dialog and fetches the listing through a DropBoxService built from
 * the settings passed in. It then binds one unchecked ImageData per file entry to the list.
 * Tapping an entry marks it checked and downloads its bytes. On success it raises refresh with
 * those bytes as sender, then closes; a null download reverts the mark.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.DropBox
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DropboxImagesPopup : PopupPage
	{
		private readonly DropBoxService dropBoxService;
		public event EventHandler refresh;
		public DropboxImagesPopup(Domain.Local.settings dropBoxSettings)
		{
			InitializeComponent();
			dropBoxService = new DropBoxService(dropBoxSettings);
		}
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// The load runs on the main thread because it sets the list's ItemsSource. Exceptions
			// are swallowed, and the finally block still hides the loader.
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					 UserDialogs.Instance.ShowLoading("Fetching Images..");
					await LoadImages();
				}
				catch (Exception ex)
				{
					var msg = ex.Message;
				}
				finally
				{
					UserDialogs.Instance.HideLoading();
				}
			});
		}

		private async Task LoadImages()
		{
			var dropboxFiles = new List<ImageData>();
			var dropboxImages = await dropBoxService.ListFiles();
			if (dropboxImages != null && dropboxImages.Count > 0)
			{
				foreach (var f in dropboxImages.Where(i => i.IsFile))
				{
					var imageData = new ImageData();
					imageData._CheckImage = "icon_Radio_UnCheck.png";
					imageData.imagePath = f.PathDisplay;
					// A path without a slash leaves DisplayName unset; "/photos/a.png" gives
					// "a.png".
					if (f.PathDisplay.Contains("/"))
					{
						imageData.DisplayName = f.PathDisplay.Split('/').LastOrDefault();
					}
					dropboxFiles.Add(imageData);
				}
			}
			lsvFiles.ItemsSource = dropboxFiles;
		}

		private void ClosTap_Tapped(object sender, EventArgs e)
		{
			PopupService.ClosePopup();
		}

		private async void lsvFiles_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			try
			{
				ListView listView = sender as ListView;
				if (listView.SelectedItem != null)
				{
					// Clears the selection highlight so only the check icon marks the pick.
					listView.SelectedItem = null;
				}
				UserDialogs.Instance.ShowLoading("Downloading Image..");
				var img = e.Item as ImageData;
				img.CheckImage = "icon_Radio_Check.png";
				var imagebyte = await dropBoxService.ReadFile(img.imagePath);
				if (imagebyte != null)
				{
					UserDialogs.Instance.HideLoading();
					refresh.Invoke(imagebyte, null);
					PopupService.ClosePopup();
				}
				else
				{
					img.CheckImage = "icon_Radio_UnCheck.png";
					UserDialogs.Instance.HideLoading();
				}
			}
			catch (Exception ex)
			{
				var msg = ex.Message;
				UserDialogs.Instance.HideLoading();
			}
		}
	}
}
