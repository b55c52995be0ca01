namespace TheInventoryManager.Views.NewReport
{
    using Acr.UserDialogs;
    using System;
#if __ANDROID__ || __IOS__
#endif
    using System.Linq;
    using TheInventoryManager.Domain.Local;
    using TheInventoryManager.Extention;
    using TheInventoryManager.Helpers;
    using TheInventoryManager.Utility;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Plugin.Settings;

    public partial class AddNewReportPage : ContentPage
    {
        private async void LoadReportImages(int InventoryId,
            string photoType, bool isFCPhoto)
        {
            try
            {
                var incidentPhoto = reportService.GetAllPhotoByItemId(InventoryId,
                    photoType, isFCPhoto ? 0 : -1);

                if (incidentPhoto != null)
                {
                    int photoNo = 1;
                    foreach (var photo in incidentPhoto)
                    {
                        photo.indexNo = photoNo;
                        photoNo++;
                    }

                    invROPPhotos = incidentPhoto;

                    //To display photos
                    double row = 0, itemPerRow = 0;
                    if (App.ScreenWidth > App.ScreenHeight)
                    {
                        if (Device.OS == TargetPlatform.iOS)
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                itemPerRow = 9;
                            }
                            else
                            {
                                itemPerRow = 6;
                            }
                        }
                        else
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                itemPerRow = 8;
                            }
                            else
                            {
                                itemPerRow = 5;
                            }
                        }
                    }
                    else
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            itemPerRow = 6;
                        }
                        else
                        {
                            itemPerRow = 3;
                        }
                    }

                    row = Math.Ceiling(Convert
                        .ToDouble(invROPPhotos.Count) / itemPerRow);
                    flvROPItemPhotos.HeightRequest = (row * 110);
                    flvROPItemPhotos.FlowItemsSource = invROPPhotos.ToList();
                }
                else
                {
                    invROPPhotos = incidentPhoto;
                    flvROPItemPhotos.FlowItemsSource = null;
                }

                if (incidentPhoto != null && incidentPhoto.Count() > 0)
                {
                    slROPNoImage.IsVisible = false;
                    frmROPDeletePhoto.IsVisible = false;
                    stkROPSelectAll.IsVisible = false;

                }
                else
                {
                    invROPPhotos = incidentPhoto;
                    flvROPItemPhotos.FlowItemsSource = incidentPhoto;
                    flvROPItemPhotos.HeightRequest = incidentPhoto?.Count ?? 0;
                    slROPNoImage.IsVisible = true;
                    frmROPDeletePhoto.IsVisible = false;
                    stkROPSelectAll.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine
                           + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private DataTemplate CreateItemPhotoTemplate()
        {
            return new DataTemplate(() => CreatePhotoTile(
                BtnImage_LongPressActivated, BtnImage_SinglePress));
        }

        private DataTemplate CreateROPItemPhotoTemplate()
        {
            return new DataTemplate(() => CreatePhotoTile(
                BtnROPImage_LongPressActivated, BtnROPImage_SinglePress));
        }

        private View CreatePhotoTile(EventHandler longPressActivated,
            EventHandler singlePress)
        {
            var photoTile = new ExtGrid
            {
                Margin = new Thickness(5),
                Padding = new Thickness(0),
                ColumnSpacing = 5,
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                WidthRequest = 100
            };
            photoTile.LongPressActivated += longPressActivated;
            photoTile.SinglePress += singlePress;
            photoTile.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });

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

            var photoGrid = new Grid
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
            photoImage.SetBinding(Image.SourceProperty, "DisplayItemImage");
            photoGrid.Children.Add(photoImage);

            var checkOverlay = new StackLayout
            {
                Margin = new Thickness(0),
                BackgroundColor = new Color(0, 0, 0, 0.4),
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100
            };
            checkOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsCheckPhoto", BindingMode.TwoWay);

            var checkImage = new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFill,
                HeightRequest = 32,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = ImageSource.FromFile("iconRounded.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 32
            };
            checkOverlay.Children.Add(checkImage);
            photoGrid.Children.Add(checkOverlay);

            photoFrame.Content = photoGrid;
            photoTile.Children.Add(photoFrame);
            return photoTile;
        }
    }
}
