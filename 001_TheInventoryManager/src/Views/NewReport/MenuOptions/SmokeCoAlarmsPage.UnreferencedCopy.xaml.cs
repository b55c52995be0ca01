/*
 * Lets the user move checked photos out of this alarm section, and builds the tiles that show
 * those photos with their check state. ChangePhoto filters invPhotos by IsCheckPhoto. For
 * Inspection and Legionella Risk Assessment jobs it asks for confirmation, then re-points each
 * photo's item id to the "Photos" item of the opposite alarm section. For other job types a
 * MoveItemPhotosPopup picks the target, and the same reassignment runs when it raises Refresh.
 * Both paths finish by setting isRefresh and calling OnAppearing directly.
 */
using Acr.UserDialogs;
using System;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Views.Popup.MovePhotos;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class SmokeCoAlarmsPage : ContentPage
    {
        private async void ChangePhoto()
        {
            try
            {
                // Pulses the button to 110% and back over two awaited 100 ms steps, so the move
                // logic starts about 200 ms after the tap.
                await frmMovePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmMovePhoto.ScaleTo(1, 100, Easing.Linear);

                var selectPhotos = invPhotos.Where(p => p.IsCheckPhoto).ToList();
                // With no checked photos nothing happens: no alert, no popup.
                if (selectPhotos.Count > 0)
                {
                    var propertyAddress = reportService.GetAddressByInventoryId(inventoryId);
                    // A null address falls through to the popup path, as does any other job type.
                    if (propertyAddress != null && (propertyAddress.JobType == "Inspection" || propertyAddress.JobType == "Legionella Risk Assessment"))
                    {


                        string sectionsNameTemp = string.Empty;
                        // Sections toggle: "Smoke Alarm" moves to "CM Alarm", and any other
                        // sectionName, including "CM Alarm", moves to "Smoke Alarm".
                        if (sectionName == "Smoke Alarm")
                        {
                            sectionsNameTemp = "CM Alarm";
                        }
                        else
                        {
                            sectionsNameTemp = "Smoke Alarm";
                        }
                        var result = await DisplayAlert("Alert", $"Are you sure to move photos to the {sectionsNameTemp}", "Yes", "NO");
                        if (result)
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");
                            // Yields for 300 ms so the loading indicator can be drawn before the
                            // service calls run.
                            await Task.Delay(300);


                            // Check and Create alarms
                            invdata alarms = alarmsService.GetAlarmsByName(inventoryId, "Photos", sectionsNameTemp);
                            // An existing alarm item counts only if it was found and has a
                            // positive item_id; otherwise one is obtained from
                            // GetItemIdOnAlarmPhotos.
                            if (alarms != null && alarms.item_id > 0)
                            {
                                foreach (var itemPhoto in selectPhotos)
                                {
                                    sectionItemService.UpdateInvPhotoItemIDById(alarms.item_id, itemPhoto.id, inventoryId);
                                }
                            }
                            else
                            {
                                int newItemID = GetItemIdOnAlarmPhotos(sectionsNameTemp);
                                // A non-positive id leaves every photo where it was, yet the page
                                // is still refreshed below.
                                if (newItemID > 0)
                                {
                                    foreach (var itemPhoto in selectPhotos)
                                    {
                                        sectionItemService.UpdateInvPhotoItemIDById(newItemID, itemPhoto.id, inventoryId);
                                    }
                                }
                            }


                            isRefresh = true;
                            // OnAppearing is invoked by hand because the page never left the
                            // screen; isRefresh is set first so that call sees it.
                            OnAppearing();
                            UserDialogs.Instance.HideLoading();
                        }
                        sectionsNameTemp = null;
                    }
                    else
                    {
                        MoveItemPhotosPopup popupPage = new MoveItemPhotosPopup(inventoryId, false);
                        // The handler captures the selectPhotos list built at tap time, so it acts
                        // on those photos even though it runs after ChangePhoto has returned.
                        popupPage.Refresh += (object sender, EventArgs e) =>
                        {
                            UserDialogs.Instance.ShowLoading("Loading..");

                            // Remove all photos checkmarks
                            foreach (var invPhoto in selectPhotos)
                            {
                                // Clearing IsCheckPhoto also hides each tile's check overlay
                                // through the binding in CreatePhotoItemTemplate.
                                invPhoto.IsCheckPhoto = false;
                                invPhoto.SearchString = "";

                                // newItemId is read when Refresh fires, so it holds whatever the
                                // popup set by then, not its value when the handler was attached.
                                _ = sectionItemService.UpdateInvPhotoItemIDById(popupPage.newItemId, invPhoto.id, inventoryId);
                            }

                            isRefresh = true;
                            OnAppearing();
                            UserDialogs.Instance.HideLoading();
                        };
                        // Pushed without awaiting; ChangePhoto returns at once and all further
                        // work waits for the popup's Refresh event.
                        _ = PopupNavigation.PushAsync(popupPage, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception hides the loading dialog and is reported to the user.
                var exn = ex.Message;
                UserDialogs.Instance.HideLoading();
                // The message is copied before HideLoading so the alert still shows if the failure
                // happened while loading was visible.
                await DisplayAlert("Alert", exn, "OK");
            }
        }

        private DataTemplate CreatePhotoItemTemplate()
        {
            // The factory lambda runs once per displayed item, so every tile gets its own views
            // and its own press-handler subscriptions.
            return new DataTemplate(() =>
            {
                var photoGrid = new ExtGrid
                {
                    Margin = new Thickness(5),
                    Padding = new Thickness(0),
                    ColumnSpacing = 5,
                    HeightRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    WidthRequest = 100
                };
                photoGrid.LongPressActivated += BtnImage_LongPressActivated;
                photoGrid.SinglePress += BtnImage_SinglePress;
                // A single fixed 100-unit row matches the 100x100 size requested by each nested
                // view.
                photoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });

                var photoFrame = new Frame
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    CornerRadius = 0,
                    HasShadow = false,
                    HeightRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };
                Grid.SetRow(photoFrame, 0);

                var innerGrid = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    ColumnSpacing = 0,
                    HeightRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };

                var photoImage = new Image
                {
                    Margin = new Thickness(0),
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 100,
                    WidthRequest = 100
                };
                // Source binds to DisplayItemImage on the item's binding context.
                photoImage.SetBinding(Image.SourceProperty, new Binding("DisplayItemImage"));
                innerGrid.Children.Add(photoImage);

                // A 40% black layer over the photo; together with the centred 32x32 icon it marks
                // a checked photo.
                var checkOverlay = new StackLayout
                {
                    Margin = new Thickness(0),
                    BackgroundColor = new Color(0, 0, 0, 0.4),
                    HeightRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };
                // TwoWay lets a change to IsVisible flow back into IsCheckPhoto, as well as the
                // reverse.
                checkOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCheckPhoto", BindingMode.TwoWay));

                var checkImage = new Image
                {
                    Margin = new Thickness(0),
                    Aspect = Aspect.AspectFill,
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 32,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Source = "iconRounded.png",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 32
                };
                checkOverlay.Children.Add(checkImage);
                // Added after the photo, so the overlay draws on top of it within the same cell.
                innerGrid.Children.Add(checkOverlay);

                photoFrame.Content = innerGrid;
                photoGrid.Children.Add(photoFrame);
                return photoGrid;
            });
        }
    }
}
