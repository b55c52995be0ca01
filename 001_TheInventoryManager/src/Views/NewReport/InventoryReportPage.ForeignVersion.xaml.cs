/*
 * Lets the user browse the rooms of a loaded report, step between them, pick a category, delete
 * media, and open drawers to add rooms or items, review or export. Taps and prev/next steps end in
 * ArrangeImageWithDescription. It recomputes selectedCategory, rebuilds lstCategory, lstItems and
 * lstMedia from the chosen room, and queues FTP downloads for files missing on the device. It then
 * fills flvHeaderItems. CategorySelection decides from loadedReport.Details which add-room
 * controls show and what the category label reads. The handlers share page fields, chiefly
 * loadedReport, selectedCategory, lstCategory, lstItems and lstMedia, so the order in which they
 * run changes what the page shows.
 */
using Acr.UserDialogs;
using DLToolkit.Forms.Controls;
using Newtonsoft.Json;
using PCLStorage;
using Plugin.Connectivity;
using Plugin.LatestVersion;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.CustomRenderer;
using TheInventoryManager.Models;
using TheInventoryManager.Models.Property;
using TheInventoryManager.Popups;
using TheInventoryManager.Services;
using TheInventoryManager.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryReportPage : ContentPage, IDisposable
    {
        public InventoryReportPage()
        {
            InitializeComponent();
            // Rows of the flow list are drawn by RoomDatasTemplate, whatever their runtime type.
            flvRooms.ItemTemplate = new DataTemplate(typeof(CustomRenderers.RoomDatasTemplate));
            // The bottom menu is padded at its bottom by CrossDeviceInfo.Frame.Top.
            grdBottomMenus.Padding = new Thickness(0, 0, 0, CrossDeviceInfo.Frame.Top);
            // The missing-image download runs on a thread-pool task after 250 ms and is not
            // awaited, so the constructor returns before the download starts.
            _ = Task.Run(async () =>
            {
                await Task.Delay(250).ConfigureAwait(true);
                FTPService.DownloadMissingImages();
            });
        }

        private void btnMenu_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
            });
        }
        /// <summary>
        /// Shows a two-option sheet. "Add new room" passes through the camera permission check
        /// first. "Add new item" needs a selected room, otherwise it opens the camera directly
        /// through AddNewRoom without that check. Cancel returns its own text, which matches
        /// neither option, so nothing happens.
        /// </summary>
        void btnAddNew_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                GC.Collect();

                var action = await UserDialogs.Instance.ActionSheetAsync("Select option to add new ", "Cancel",null , null, "Add new room", "Add new item");
                if (action != null)
                {
                    if (action.Equals("Add new room"))
                    {
                        await AddNewRoomHeader();
                    }
                    if (action.Equals("Add new item"))
                    {
                        if (flvRooms.SelectedItem != null)
                        {
                            // The position is the selected row's index among all rows. For rows
                            // [A, B, C] with B selected it is 1; a selection not found in
                            // ItemsSource gives -1.
                            var aTemp = flvRooms.ItemsSource.Cast<object>().ToList();
                            int iPosition = aTemp.IndexOf(flvRooms.SelectedItem);

                            Room roomDetail = (Room)flvRooms.SelectedItem;

                            // The drawer gets a new Category wrapping one new Room that copies
                            // only the selected room's id, name, AutoId and type, plus its row
                            // position. Items and other room data are not carried over.
                            Category categoryDetails = new Category()
                            {
                                Id = loadedReport.Id,
                                Rooms = new List<Room>()
                                {
                                    new Room()
                                    {
                                        Id = roomDetail.Id,
                                        Name = roomDetail.Name,
                                        AutoId = roomDetail.AutoId,
                                        Position = iPosition,
                                        Type = roomDetail.Type
                                    }
                                },
                                Name = lblCategoryName.Text,
                                Position = aCategories.IndexOf(selectedCategory),
                                ReportId = loadedReport.AutoId,                                
                            };
                            await AppNavigation.PushAsync(new NewReport.AddNewItemDrawer() { SelectedCategory = categoryDetails }, false, true);
                        }
                        else
                        {
                            await AddNewRoom();
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Takes a small photo, reads its pixel size, and hands photo, size and the report's room
        /// list to AddNewRoomDrawer. Cancelling the camera leaves mediaFile null, so no drawer
        /// opens and only the garbage collection runs.
        /// </summary>
        private async Task AddNewRoom()
        {
            Category categoryDetails = new Category()
            {
                Rooms = loadedReport.Rooms.Count > 0 ? loadedReport.Rooms : new List<Room>(),
                Name = lblCategoryName.Text
            };
            Plugin.Media.Abstractions.StoreCameraMediaOptions StoreCameraOption = new Plugin.Media.Abstractions.StoreCameraMediaOptions();
            // The photo is kept out of the device album and captured at the plugin's Small size.
            StoreCameraOption.SaveToAlbum = false;
            StoreCameraOption.PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small;
            var mediaFile = await CrossMedia.Current.TakePhotoAsync(StoreCameraOption);
            MemoryStream memoryStream = mediaFile != null ? (MemoryStream)mediaFile.GetStreamWithImageRotatedForExternalStorage() : null;
            // Width and Height stay 0 when no stream was obtained, and the drawer then receives a
            // 0 by 0 size.
            int Width = 0;
            int Height = 0;
            if (memoryStream != null)
            {
                // The image is decoded only to learn its dimensions. The stream is closed right
                // after decoding, before the size is read.
                System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
                memoryStream.Close();

                if (image != null)
                {
                    Width = image.Width;
                    Height = image.Height;
                }
            }
            if (mediaFile != null)
            {
                await AppNavigation.PushAsync(new NewReport.AddNewRoomDrawer() { SelectedCategory = categoryDetails, lstRooms = loadedReport.Rooms, MediaImage = mediaFile, MediaHeight = Height, MediaWidth = Width }, false, true);
                // The media file is disposed once PushAsync has returned.
                mediaFile.Dispose();
            }
            GC.Collect();
        }
        private async Task AddNewRoomHeader()
        {
            bool permissionsGranted = false;
            // The camera permission is asked once: a refusal returns, so AddNewRoom only runs
            // once the permission is held.
            while (permissionsGranted == false)
            {
                permissionsGranted = await AppPermissions.RequestCameraPermissions();
                if (!permissionsGranted)
                {
                    return;
                }
            }
            await AddNewRoom();
        }

        async void btnPrev_Clicked(object sender, EventArgs e)
        {
            // Forwards to the page currently on top of App.CurrentViewPage, not to this instance.
            // The cast throws InvalidCastException if that page is not an InventoryReportPage.
            await ((InventoryReportPage)App.CurrentViewPage.CurrentPage).btnPrev_Tapped(sender, null);
        }
        /// <summary>
        /// Moves one row back from the selection. Example: selection at index 3, so row 2 is
        /// checked. At index 0 the position becomes -1 and nothing happens.
        /// </summary>
        async Task btnPrev_Tapped(object sender, EventArgs e)
        {
            if (flvRooms.SelectedItem != null)
            {
                var aTemp = flvRooms.ItemsSource.Cast<object>().ToList();
                int iPosition = aTemp.IndexOf(flvRooms.SelectedItem);
                if (--iPosition >= 0)
                {
                    var item = aTemp[iPosition];
                    // The type test is exact: only rows whose runtime type is Room are arranged;
                    // any other row is treated as a category.
                    if (item.GetType() == typeof(Room))
                        ArrangeImageWithDescription((Room)item);
                    else
                    {
                        // For a category row, the current selection (as Category) is reordered
                        // with true as the first argument, and the label takes the result's name.
                        selectedCategory = DefaultOrderedCategories(true, flvRooms.SelectedItem as Category);
                        lblCategoryName.Text = selectedCategory.Name;
                    }
                }
            }
        }
        async void btnNext_Clicked(object sender, EventArgs e)
        {
            await ((InventoryReportPage)App.CurrentViewPage.CurrentPage).btnNext_Tapped(sender, null);
        }
        /// <summary>
        /// Mirror of btnPrev_Tapped going forward. With 4 rows and the selection at index 3, the
        /// position becomes 4, fails the bound test, and nothing happens.
        /// </summary>
        async Task btnNext_Tapped(object sender, EventArgs e)
        {
            if (flvRooms.SelectedItem != null)
            {
                var aTemp = flvRooms.ItemsSource.Cast<object>().ToList();
                int iPosition = aTemp.IndexOf(flvRooms.SelectedItem);
                if (++iPosition < aTemp.Count)
                {
                    var item = aTemp[iPosition];
                    if (item.GetType() == typeof(Room))
                        ArrangeImageWithDescription((Room)item);
                    else
                    {
                        // For a category row, the current selection (as Category) is reordered
                        // with false as the first argument, and the label takes the result's name.
                        selectedCategory = DefaultOrderedCategories(false, flvRooms.SelectedItem as Category);
                        lblCategoryName.Text = selectedCategory.Name;
                    }
                }
            }
        }
        private void btnSelectCategory_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // With no category names the tap does nothing, because the sheet is only built
                // from lstCategory.
                if (lstCategory != null && lstCategory.Count > 0)
                {
                    var action = await UserDialogs.Instance.ActionSheetAsync("Select category", "Cancel", null, null, lstCategory.ToArray());
                    // Choosing the category that is already current returns early, so the list is
                    // not scrolled or reset.
                    if (action != "Cancel")
                    {
                        if (selectedCategory != null && selectedCategory.Name.Equals(action))
                        {
                            return;
                        }
                        // The rows of ItemsSource are read as Category. Rows whose runtime
                        // type is exactly Category are skipped, so only derived row types can
                        // match.
                        var lstRows = flvRooms.ItemsSource.Cast<Category>().ToList();
                        var index = lstRows.FindIndex(x => x.Name != null && x.Name.Equals(action) && x.GetType() != typeof(Category));
                        // Only a match after the first row goes on. No match gives -1 and a match
                        // at row 0 gives 0, and both stop here.
                        if (index > 0)
                        {
                            Category category = lstRows.ElementAtOrDefault(index);

                            if (category != null)
                            {
                                // The list is scrolled so the matching row sits at the top, with
                                // animation.
                                flvRooms.ScrollTo(category, ScrollToPosition.Start, true);
                                index = lstCategory.FindIndex(x => x.Equals(action));
                                // This selects the chosen category in lstCategory. A name not
                                // found gives -1, so ElementAtOrDefault returns null, nothing
                                // matches, and CategorySelection gets null and falls back to
                                // loadedReport.Rooms.
                                index = index >= lstCategory.Count ? -1 : index;                                
                                // The lookup compares category names, so with duplicate names the
                                // first category in loadedReport.Categories is chosen.
                                CategorySelection(loadedReport.Categories.Find(x => x.Name != null && x.Name.Equals(lstCategory.ElementAtOrDefault(index))));
                            }
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Category index used by the refresh handlers when they call FilterPageView; at -1 that
        /// call selects no category. CategorySelection shows the add-room controls for an empty
        /// room list only when this is above 0.
        /// </summary>
        int _position = -1;
        /// <summary>
        /// Current category. CategorySelection reads its Name, so it must be set before
        /// CategorySelection runs.
        /// </summary>
        Category selectedCategory = null;

        protected override void OnAppearing()
        {
            // Each time the page appears, a download pass runs after 1 s with the flag set to
            // true, on a task that is not awaited.
            _ = Task.Run(async () =>
            {
                await Task.Delay(1000).ConfigureAwait(true);
                FTPService.DownloadMissingImages(true);
            });
        }

        /// <summary>
        /// Shows the rooms of the category named lstCategory[iPosition]. An index out of range, an
        /// empty lstCategory or a name with no matching category shows the no-records labels
        /// instead. The progress dialog stays up for at least 200 ms after the work.
        /// </summary>
        private async Task FilterPageView(int iPosition)
        {
            ProgressDialog.Instance.ShowProgress("Please wait...");
            // Example: lstCategory = ["Kitchen", "Hall"] and iPosition 1 selects the report
            // category named "Hall"; iPosition 2 or -1 gives null.
            Category selectedItem = iPosition >= 0 && lstCategory != null && lstCategory.Count > iPosition ? loadedReport.Categories.Find(x => x.Name.Equals(lstCategory.ElementAt(iPosition))) : null;
            if (selectedItem != null)
            {
                // The rooms list becomes the flow list's source directly, before the empty check.
                // An empty or null list still replaces the old rows.
                flvRooms.ItemsSource = selectedItem.Rooms;
                if (selectedItem.Rooms == null || selectedItem.Rooms.Count == 0)
                {                    
                    lblNoRooms.IsVisible = true;
                    slNoRecords.IsVisible = true;
                }
                else
                {
                    lblNoRooms.IsVisible = false;
                    slNoRecords.IsVisible = false;
                }
                CategorySelection(selectedItem);
            }
            else
            {
                lblNoRooms.IsVisible = true;
                slNoRecords.IsVisible = true;
            }
            await Task.Delay(200);
            ProgressDialog.Instance.HideProgress();            
        }
        void MyViewCell_Tapped(object sender, EventArgs e)
        {
            // The tapped view's BindingContext becomes the selection. A context that is not a Room
            // makes the selection null.
            Device.BeginInvokeOnMainThread(() =>
            {
                Room model = (sender as ContentView).BindingContext as Room;
                flvRooms.SelectedItem = model;
                GC.Collect();
            });
        }
        void ChildViewCell_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Room model = (sender as ContentView).BindingContext as Room;
                flvRooms.SelectedItem = model;
                // This looks up the room whose AutoId equals the tapped model's AutoId. IndexOf then
                // returns the same element, and the result is used as the current category.
                selectedCategory = loadedReport.Rooms[loadedReport.Rooms.IndexOf(loadedReport.Rooms.Find(x => x.AutoId.Equals(model.AutoId)))];
                // The room is used as the category here, so Room must be assignable to Category
                // for this to compile.
                CategorySelection(selectedCategory);
                GC.Collect();
            });
        }

        /// <summary>
        /// Selects the tapped room and lays it out. The cast throws if the tapped item is not a
        /// Room.
        /// </summary>
        void flvRooms_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            Room model = (Room)e.Item;
            flvRooms.SelectedItem = model;
            ArrangeImageWithDescription(model);
        }
        void flvHeaderItems_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            // After confirmation, every reference to the tapped media Id is removed from every
            // room of every category. Both branches below do the same work, whether or not the
            // category is named "Photos".
            Device.BeginInvokeOnMainThread(async () =>
            {
                MediaItem model = (MediaItem)e.Item;
                bool action = await DisplayAlert(AppResources.AppName, "Do you want to delete this item?", "Yes", "No");
                if (action)
                {
                    grdTemplate.IsVisible = false;
                    ProgressDialog.Instance.ShowProgress("Please wait...");
                    for (int iCategoryCount = 0; iCategoryCount < loadedReport.Categories.Count; iCategoryCount++)
                    {
                        if (!loadedReport.Categories[iCategoryCount].Name.Equals("Photos"))
                        {
                            for (int iRoomCount = 0; iRoomCount < loadedReport.Categories[iCategoryCount].Rooms.Count; iRoomCount++)
                            {
                                // Placeholders ("0") are removed too, and one is added back only
                                // when the room ends up empty. Example: ["5", "7", "0"] with media
                                // 5 becomes ["7"]; ["5", "0"] becomes ["0"]. Each room keeps at
                                // least one item.
                                loadedReport.Categories[iCategoryCount].Rooms[iRoomCount].Items.RemoveAll(x => x.Id.Equals(model.Id));
                                var iCount = loadedReport.Categories[iCategoryCount].Rooms[iRoomCount].Items.RemoveAll(x => x.Id.Equals("0"));
                                if (loadedReport.Categories[iCategoryCount].Rooms[iRoomCount].Items.Count == 0)
                                {
                                    Item newItem = new Item() { Id = "0", Name = AppResources.DefaultImageTxt };
                                    loadedReport.Categories[iCategoryCount].Rooms[iRoomCount].Items.Add(newItem);
                                }
                            }
                        }
                        else
                        {
                            for (int iRoomCount = 0; iRoomCount < loadedReport.Categories[iCategoryCount].Rooms.Count; iRoomCount++)
                            {
                                loadedReport.Categories[iCategoryCount].Rooms[iRoomCount].Items.RemoveAll(x => x.Id.Equals(model.Id));
                                var iCount = loadedReport.Categories[iCategoryCount].Rooms[iRoomCount].Items.RemoveAll(x => x.Id.Equals("0"));
                                if (loadedReport.Categories[iCategoryCount].Rooms[iRoomCount].Items.Count == 0)
                                {
                                    Item newItem = new Item() { Id = "0", Name = AppResources.DefaultImageTxt };
                                    loadedReport.Categories[iCategoryCount].Rooms[iRoomCount].Items.Add(newItem);
                                }
                            }
                        }
                    }
                    if (loadedReport.Media.FirstOrDefault(x => x.Id.Equals(model.Id)) != null)
                    {
                        MediaItem photo = loadedReport.Media.First(x => x.Id.Equals(model.Id));
                        // Only the photo's links for this report's AutoId are removed; links to
                        // other reports stay.
                        photo.Items.RemoveAll(x => x.ReportId.Equals(loadedReport.AutoId));
                        // The helper's result is kept in iPhotoIndex. A negative result shows
                        // "Removing..." for 1.5 s before the page is rebuilt.
                        if ((iPhotoIndex = DependencyService.Get<IMediaFileHelper>().GetCompletePath(loadedReport, photo)) < 0)
                        {
                            ProgressDialog.Instance.UpdatePreview("<b>Removing...</b>");
                            await Task.Delay(1500);
                        }
                    }
                    lstItems = aItems;
                    // Photos and Videos categories left with no rooms are removed from the report.
                    loadedReport.Categories.RemoveAll(x => x.Name.Equals("Photos") && x.Rooms.Count == 0);
                    loadedReport.Categories.RemoveAll(x => x.Name.Equals("Videos") && x.Rooms.Count == 0);
                    // lstMedia keeps only entries that still have sub-items.
                    if (lstMedia.Count > 0)
                        lstMedia = lstMedia.FindAll(x => x.Items.Count > 0);
                    PopulateStackLayoutRoom();
                    ProgressDialog.Instance.HideProgress();
                    // Both lists are re-enabled here, after the progress dialog is hidden.
                    flvRooms.IsEnabled = flvHeaderItems.IsEnabled = true;
                }
            });
        }
        /// <summary>
        /// Has the same signature as Page.DisplayAlert, so calls inside this class use this prompt
        /// dialog instead. It is cancellable and returns true only when the accept button is
        /// pressed.
        /// </summary>
        async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var prompt = await UserDialogs.Instance.PromptAsync(new PromptConfig()
            {
                BackgroundColor = System.Drawing.Color.White,
                CancelText = cancel,
                OkText = accept,
                IsCancellable = true,
                Title = title,
                Message = message,
            });
            return prompt.Ok;
        }
        /// <summary>
        /// Names of the categories whose first room has the current room's AutoId.
        /// ArrangeImageWithDescription rebuilds it, and it feeds the category sheet and
        /// FilterPageView.
        /// </summary>
        List<string> lstCategory = new List<string>();
        /// <summary>
        /// Without a category or its rooms, this falls back to the report's own rooms and lays out
        /// the first room. It sets the header label and add-room visibility from whether the
        /// current category is the facility or client entry.
        /// </summary>
        private void CategorySelection(Category selectedItem)
        {
            List<Room> lstRoom = selectedItem == null || selectedItem.Rooms == null ? loadedReport.Rooms : selectedItem.Rooms;
            Room roomDatas = null;
            if (lstRoom != null && lstRoom.Count > 0)
            {
                // For a non-empty list, the add controls show unless the category has no name or
                // is named after the report's facility (facility reports) or client (other
                // reports).
                grdAddRoom.IsVisible = this.btnAddNew.IsVisible = !(selectedItem?.Name == null ||
                (loadedReport.Details.IsFacility && loadedReport.Details.Facility.Name.Equals(selectedItem.Name)) ||
                (!loadedReport.Details.IsFacility && loadedReport.Details.Client.Name.Equals(selectedItem.Name)));
                
                roomDatas = lstRoom.FirstOrDefault();
            }
            else
                grdAddRoom.IsVisible = this.btnAddNew.IsVisible = _position > 0;
            if (lstRoom != null && lstRoom.Count > 0)
            {
                lblNoRooms.IsVisible = false;
                if (roomDatas != null)
                    ArrangeImageWithDescription(roomDatas);
            }
            else
            {
                lblNoRooms.IsVisible = true;
                GC.Collect();
            }
            // The label uses selectedCategory, not the argument. Example: IsFacility with facility
            // "North": a category named "Kitchen" shows "Kitchen", and a null name or "North"
            // shows "North".
            lblCategoryName.Text = selectedCategory.Name == null || (loadedReport.Details.IsFacility && loadedReport.Details.Facility.Name.Equals(selectedCategory.Name)) ||
                (!loadedReport.Details.IsFacility && loadedReport.Details.Client.Name.Equals(selectedCategory.Name)) ? (loadedReport.Details.IsFacility ? loadedReport.Details.Facility.Name : loadedReport.Details.Client.Name) : selectedCategory.Name;
            // This overrides the earlier grdAddRoom value. The grid ends up visible only when the
            // label shows the facility or client name, while btnAddNew keeps what was set above.
            grdAddRoom.IsVisible = lblCategoryName.Text.Equals(loadedReport.Details.IsFacility ? loadedReport.Details.Facility.Name : loadedReport.Details.Client.Name);
            lblCountPhoto.Text = $"{AppResources.TotalPhoto} {loadedReport.Media.Count}";
            lblStatus.Text = loadedReport.Details.ReportStatus;
        }
        /// <summary>
        /// Lays out one room: reselects the category, retitles the page, rebuilds the category,
        /// item and media lists, queues missing downloads, and fills the media list.
        /// </summary>
        private async Task ArrangeImageWithDescription(Room roomItem)
        {
            GC.Collect();

            // Chooses the first category whose room list is null or empty, or that holds a room
            // with this AutoId. With none, the current selectedCategory is passed on.
            selectedCategory = DefaultOrderedCategories(false, loadedReport.Categories.Find(x => x.Rooms == null || x.Rooms.Count == 0 || x.Rooms.Exists(y => y.AutoId.Equals(roomItem.AutoId))) ?? selectedCategory);

            ProgressDialog.Instance.ShowProgress("Please wait...");
            flvRooms.IsEnabled = false;
            // The title is re-animated only when the room name does not contain the current title
            // text. An empty title gives IndexOf 0, so no animation runs.
            if (roomItem.Name.IndexOf(lblTitle.Text) < 0)
            {
                string sValue = lblTitle.Text;
                lblTitle.Text = "";
                await AnimateApp.TextTypping(sValue, lblTitle, 0, 50, FontAttributes.None);
                lblTitle.Text = roomItem.Name;
            }
            flvRooms.IsEnabled = true;
            ProgressDialog.Instance.HideProgress();
            lstItems.Clear();
            lstMedia.Clear();
            lstCategory = new List<string>();
            lstCategory.AddRange(loadedReport.Categories.FindAll(x => x.Rooms != null && x.Rooms.Count > 0 && x.Rooms.FirstOrDefault().AutoId.Equals(roomItem.AutoId)).Select(y => y.Name));

            int _count = 1;
            lstRoomItemSelected = roomItem;
            if (slNoRecords.IsVisible)
                slNoRecords.IsVisible = false;
            // A single placeholder item starts the list, so a room without sub-items still shows
            // one entry.
            lstItems.AddRange(new List<Item>() { new Item() { Id = "0", Name = AppResources.DefaultImageTxt } });
            // When any item of the room has sub-items, the count becomes the number of room items
            // and lstItems becomes the first item's sub-items. Example: items [A(x, y), B()] give
            // count 2 and lstItems [x, y]. If A has none, its Items is converted instead, which
            // may be empty or null.
            if (roomItem.Items.Count(x => x.Items != null && x.Items.Count > 0) > 0)
            {
                _count = roomItem.Items.Count;
                lstItems = roomItem.Items.FirstOrDefault().Items?.ToList();
            }
            // A room with no items reuses lstItems itself, the placeholder list, as the media
            // list.
            lstMedia = roomItem.Items.FirstOrDefault() != null ? roomItem.Items.FirstOrDefault().Items?.ToList() : lstItems;
            RoomDescription(roomItem.Description);
            await DownloadMissingImages(roomItem);
            flvHeaderItems.ItemsSource = null;
            // A null media list leaves the header list empty, because the source was cleared just
            // before.
            if (lstMedia != null)
                flvHeaderItems.ItemsSource = new ObservableCollection<Item>(lstMedia);
            lblCountPhoto.Text = $"Total Photos: {_count}";
            if (!grdTemplate.IsVisible)
                grdTemplate.IsVisible = true;
            grdBottomMenus.BackgroundColor = Color.FromHex("#ECECEC");
        }
        /// <summary>
        /// Source of the header media list, rebuilt for each arranged room and pruned after a
        /// deletion.
        /// </summary>
        List<Item> lstMedia = new List<Item>();
        double dHeight = 36;
        public RoomHeightTextParser roomHeight;
        private void RoomDescription(string textToDisplay)
        {
            dHeight = 36;
        }
        /// <summary>
        /// Last path index returned by GetCompletePath in the delete handler; starts at -1.
        /// </summary>
        int iPhotoIndex = -1;
        
        void FlvHeaderItems_Refreshing(object sender, EventArgs e)
        {
            // Stops the spinner at once and reloads the category at _position without awaiting it.
            // After 250 ms the rooms list and the add button are re-enabled and the button's
            // opacity is reset.
            Device.BeginInvokeOnMainThread(async() =>
            {
                if (sender != null)
                {
                    flvRooms.IsEnabled = true;
                    (sender as ListView).IsRefreshing = false;
                    FilterPageView(_position);
                    await Task.Delay(250);
                    flvRooms.IsEnabled = btnAddNew.IsEnabled = true;
                    btnAddNew.Opacity = AppTheme.OpacityValue;
                }
            });
        }
        void FlvRooms_Refreshing(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (sender != null)
                {
                    (sender as ListView).IsRefreshing = false;
                    FilterPageView(_position);
                    await Task.Delay(250);
                    flvRooms.IsEnabled = btnAddNew.IsEnabled = true;
                    btnAddNew.Opacity = AppTheme.OpacityValue;
                }
            });
        }
        async void grdMenu_Tapped(object sender, EventArgs e)
        {
            CrossMethods.Navigation.NavigatePushAsync<MenuPage>(new Models.NavigationParameters() { { nameof(Arguments), $"enter all the details" } });
            await Task.CompletedTask;
        }
        /// <summary>
        /// Items of the current room as laid out by ArrangeImageWithDescription.
        /// DownloadMissingImages scans it for files to fetch.
        /// </summary>
        List<Item> lstItems = new List<Item>();
        /// <summary>
        /// Collects the items whose media must be fetched, downloads them through the view model,
        /// then lays the room out again.
        /// </summary>
        private async Task DownloadMissingImages(Room selectedRoom)
        {
            List<Item> lstNegativeItems = new List<Item>();
            for (int icount = 0; icount < lstItems.Count; icount++)
            {
                // Placeholders ("0") are never looked up. Other items ask the media helper for a
                // local file for their stored Path within this report.
                string fileToUpload = lstItems[icount].Id.Equals("0") ? null : DependencyService.Get<IMediaFileHelper>().Get(lstItems[icount].Path, loadedReport);
                // An item with no local file is skipped when its extension is null or in the FTP
                // photo list.
                if (fileToUpload == null && (lstItems[icount].Extension == null || AppConstants.FTPPhotoExtensionList.Contains(lstItems[icount].Extension)))
                    lstItems[icount].Path = lstItems[icount].Path;
                else
                {
                    // Otherwise the item is queued when it has an extension and either has no
                    // local file or the helper returned its stored Path. Example: an extension
                    // outside the photo list with no local file is queued.
                    if ((fileToUpload == null || fileToUpload.Equals(lstItems[icount].Path)) && lstItems[icount].Extension != null)
                    {
                        // Find returns an item with the same Id, so this only tests that the
                        // current item is not a placeholder.
                        if (!lstItems.Find(x => x.Id.Equals(lstItems[icount].Id)).Id.Equals("0"))
                            lstNegativeItems.Add(lstItems[icount]);
                    }
                }
            }
            if (lstNegativeItems != null && lstNegativeItems.Count > 0)
            {
                await loadReportViewModel.DownloadContentFromFTP(lstNegativeItems);
                // Once the download finishes, the room is laid out again on the main thread after
                // 1 s, from a background task that is not awaited.
                Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    // ArrangeImageWithDescription calls this method again, so each new layout
                    // re-checks lstItems and downloads whatever still qualifies.
                    Device.BeginInvokeOnMainThread(() => ArrangeImageWithDescription(selectedRoom));
                });
            }
        }
        void grdAddRoom_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>         
            {
                // Adding a room from the grid always passes the camera permission check first.
                await AddNewRoomHeader();
            });
        }
        
        /// <summary>
        /// Same add-item path as in btnAddNew_Tapped, except lstItems and lstCategory are emptied
        /// before the drawer opens. They stay empty until a room is laid out again.
        /// </summary>
        void grdAddItems_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (flvRooms.SelectedItem != null)
                {
                    var aTemp = flvRooms.ItemsSource.Cast<object>().ToList();
                    int iPosition = aTemp.IndexOf(flvRooms.SelectedItem);

                    Room roomDetail = (Room)flvRooms.SelectedItem;

                    Category categoryDetails = new Category()
                    {
                        Id = loadedReport.Id,
                        Rooms = new List<Room>()
                        {
                            new Room()
                            {
                                Id = roomDetail.Id,
                                Name = roomDetail.Name,
                                AutoId = roomDetail.AutoId,
                                Position = iPosition,
                                Type = roomDetail.Type
                            }
                        },
                        Name = lblCategoryName.Text,
                        Position = aCategories.IndexOf(selectedCategory),
                        ReportId = loadedReport.AutoId,                        
                    };
                    lstItems.Clear();
                    lstCategory.Clear();
                    await AppNavigation.PushAsync(new NewReport.AddNewItemDrawer() { SelectedCategory = categoryDetails }, false, true);
                }
                else
                {
                    await AddNewRoom();
                }
            });
        }
        
        void grdReview_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The review page receives selectedCategory twice, through its constructor and its
                // SelectedCategory property, and it may be null.
                await AppNavigation.PushAsync(new NewReport.ReviewPage(selectedCategory) { SelectedCategory = selectedCategory }, false, true);
            });
        }
        
        void grdExport_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The PDF drawer opens after a 50 ms delay, with a fixed text as its Arguments
                // parameter.
                await Task.Delay(50);
                await CrossMethods.Navigation.NavigatePushAsync<InventoryReportPDFDrawer>(new Models.NavigationParameters() { { nameof(Arguments), $"enter all the details..." } });
            });
        }
    }
}
