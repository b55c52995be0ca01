/*
 * Moves the photos a user has checked to another place in the inventory. A long press on any photo
 * tile starts the move, and the tiles come from the DataTemplate built in CreatePhotoItemTemplate.
 * The handler reads the checked photos from invPhotos and looks up the address for _inventoryId.
 * Inspection and Legionella Risk Assessment jobs pick an alarm section; every other job type, or a
 * missing address, picks an item from MoveItemPhotosPopup. Every photo in the selection is then
 * re-pointed through sectionItemService, and OnAppearing is called again.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.CustomControls;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.NewReport.PhotosSection;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.MovePhotos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlarmPage : ContentPage
    {
        /// <summary>
        /// Handles the long press on any tile made by CreatePhotoItemTemplate, so pressing any tile
        /// acts on the whole checked set, not only the pressed photo.
        /// </summary>
        async void ExtGrid_LongPressActivated(object sender, EventArgs e)
        {
            try
            {
                // Pulses frmMovePhoto to 110% and back, 100 ms each way. Both steps are awaited,
                // so the selection is read only after the pulse ends.
                await frmMovePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmMovePhoto.ScaleTo(1, 100, Easing.Linear);

                // The selection is every invphoto whose IsCheckPhoto is true. With none checked
                // the method ends after the pulse and opens no popup.
                List<invphoto> selectPhotos = invPhotos.Where(p => p.IsCheckPhoto == true).ToList();

                if (selectPhotos.Count > 0)
                {
                    address address = reportService.GetAddressByInventoryId(_inventoryId);
                    // The job type must exactly equal one of these two strings to go to alarm
                    // sections. Any other value, including a different case, falls through to the
                    // item picker.
                    if (address != null && (address.JobType == "Inspection" || address.JobType == "Legionella Risk Assessment"))
                    {
                        // Captured by the isRefresh lambda and set only once the user picks a
                        // section.
                        String movedSection = string.Empty;
                        
                        List<string> lstAlarmSections = GetAlamSectionToMove();

                        // A null or empty section list skips the popup and shows the not-found
                        // message instead.
                        if (lstAlarmSections != null && lstAlarmSections.Count > 0)
                        {
                            // Shows the section names under the title "Alarm Sections". The chosen
                            // name comes back as the sender of isRefresh.
                            DictionaryMenuListPopupPage PPage = new DictionaryMenuListPopupPage(lstAlarmSections.ToArray(), "Alarm Sections", false);
                            PopupNavigation.PushAsync(PPage, true);
                            PPage.isRefresh += async (s, ap) =>
                            {
                                string selectedSection = s as string;
                                // A "Cancel" or null sender means nothing was chosen, so no dialog
                                // opens and no photo moves.
                                if (selectedSection != "Cancel" && selectedSection != null)
                                {
                                    movedSection = selectedSection;
                                    // Answering "NO" ends here, before any loading indicator is
                                    // shown.
                                    var isConfrimed = await DisplayAlert("Alert", "Are you sure to move photos to the " + movedSection, "Yes", "NO");
                                    if (isConfrimed)
                                    {
                                        // The loading indicator goes up and the 300 ms delay is
                                        // awaited before the synchronous service calls, so the UI
                                        // thread can draw the indicator first.
                                        UserDialogs.Instance.ShowLoading("Loading..");
                                        await Task.Delay(300);

                                        // Looks up the existing alarm record named by the chosen
                                        // section under "Photos". Its item_id becomes the new
                                        // owner of the photos.
                                        invdata data = this.alarmsService.GetAlarmsByName(this._inventoryId, "Photos", movedSection);
                                        if (data!=null && data.item_id > 0)
                                        {
                                            // Moves every photo of the checked list built above.
                                            foreach (invphoto item in selectPhotos)
                                            {
                                                // Each call passes the target item, the photo id and
                                                // _inventoryId. For example, three checked photos
                                                // give three updates to the same item_id.
                                                this.sectionItemService.UpdateInvPhotoItemIDById(data.item_id, item.id, this._inventoryId);
                                            }
                                        }
                                        else
                                        {
                                            // No usable item exists, so GetItemIdOnAlarmPhotos
                                            // supplies the id. A result of 0 or less leaves the
                                            // photos where they are.
                                            int itemId = this.GetItemIdOnAlarmPhotos(movedSection);
                                            if (itemId > 0)
                                            {
                                                foreach (invphoto item in selectPhotos)
                                                {
                                                    this.sectionItemService.UpdateInvPhotoItemIDById(itemId, item.id, this._inventoryId);
                                                }
                                            }
                                        }
                                        // OnAppearing runs after all updates and before
                                        // HideLoading, so the indicator stays up while the page
                                        // reruns its appearing logic.
                                        this.OnAppearing();
                                        UserDialogs.Instance.HideLoading();
                                    }

                                }

                            };
                        }
                        else
                        {
                            // Fills the AlarmSectionNotFound message with "Photos".
                            Common.DisplayErrorMessage(string.Format(ResourceMessage.AlarmSectionNotFound, "Photos"));

                        }
                    }
                    else
                    {
                        MoveItemPhotosPopup PPage = new MoveItemPhotosPopup(this._inventoryId, false);
                        // The Refresh handler moves every checked photo to the item the user
                        // picks, then reloads this page.
                        PPage.Refresh += (s, ap) =>
                        {
                            // The sender is the chosen invdata. When it is null or its item_id is
                            // 0 or less, no photo moves, but OnAppearing is still called.
                            invdata itemObj = s as invdata;
                            if (itemObj != null && itemObj.item_id > 0)
                            {
                                foreach (invphoto item in selectPhotos)
                                {
                                    this.sectionItemService.UpdateInvPhotoItemIDById(itemObj.item_id, item.id, this._inventoryId);
                                }
                            }
                            this.OnAppearing();
                        };
                        // The popup is pushed only after Refresh is wired.
                        PopupNavigation.PushAsync(PPage, true);
                    }
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
            }
        }

        /// <summary>
        /// Builds the 100×100 photo tile. An ExtGrid holds a white frame, and inside it the image
        /// sits under a dark overlay with a check icon that appears only while the photo is
        /// checked.
        /// </summary>
        private DataTemplate CreatePhotoItemTemplate()
        {
            return new DataTemplate(() =>
            {
                ExtGrid photoGrid = new ExtGrid
                {
                    Margin = new Thickness(5),
                    Padding = new Thickness(0),
                    ColumnSpacing = 5,
                    RowSpacing = 0,
                    HeightRequest = 100,
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Every tile shares these handlers, so the long press reaches
                // ExtGrid_LongPressActivated whichever photo is pressed.
                photoGrid.LongPressActivated += ExtGrid_LongPressActivated;
                photoGrid.SinglePress += ExtGrid_SinglePress;
                // A single fixed 100-unit row holds the frame, matching the tile's height request.
                photoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });

                Frame photoFrame = new Frame
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    CornerRadius = 0f,
                    HasShadow = false,
                    HeightRequest = 100,
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(photoFrame, 0);

                Grid contentGrid = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    HeightRequest = 100,
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                Image photoImage = new Image
                {
                    Margin = new Thickness(0),
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 100,
                    WidthRequest = 100
                };
                // The image source comes from each bound item's DisplayItemImage.
                photoImage.SetBinding(Image.SourceProperty, new Binding("DisplayItemImage"));
                contentGrid.Children.Add(photoImage);

                // Black at 40% alpha. It is added to contentGrid after the image in the same cell,
                // so it is drawn on top of the photo.
                StackLayout selectionOverlay = new StackLayout
                {
                    Margin = new Thickness(0),
                    BackgroundColor = new Color(0, 0, 0, 0.4),
                    HeightRequest = 100,
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The overlay shows exactly while IsCheckPhoto is true. This is the same flag the
                // long-press handler filters on to build its selection.
                selectionOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCheckPhoto", BindingMode.TwoWay));

                Image checkImage = new Image
                {
                    Margin = new Thickness(0),
                    Aspect = Aspect.AspectFill,
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 32,
                    WidthRequest = 32,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Source = ImageSource.FromFile("iconRounded.png")
                };
                selectionOverlay.Children.Add(checkImage);
                contentGrid.Children.Add(selectionOverlay);

                photoFrame.Content = contentGrid;
                photoGrid.Children.Add(photoFrame);
                // The ExtGrid is the template's root, so the press events wired above belong to
                // each generated tile.
                return photoGrid;
            });
        }
    }
}
