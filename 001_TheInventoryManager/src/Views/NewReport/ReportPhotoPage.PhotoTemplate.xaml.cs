/*
 * Loads the photos of one inventory item into the flow list on this page and supplies the template
 * that draws each photo as a selectable tile. GetPhotoDataAsync asks reportService for the photos,
 * numbers them, keeps them in invPhotos, binds a copy to flvItemPhotos and switches the
 * empty-state panel. CreatePhotoItemView builds each tile, binds it to its item and routes long
 * and single presses to the page's image handlers.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;


namespace TheInventoryManager.Views.NewReport
{
    public partial class ReportPhotoPage : ContentPage
    {
        #region Declarations

        private async void GetPhotoDataAsync(int InventoryId, string photoType)
        {
            try
            {
                // The third argument is 0 when isFCPhoto is set and -1 otherwise.
                var _invPhotos = reportService.GetAllPhotoByItemId(InventoryId, photoType, isFCPhoto ? 0 : -1);
                if (_invPhotos != null)
                {
                    // Numbering starts at 1 in the order the service returns the photos, so three
                    // photos get indexNo 1, 2 and 3.
                    int i = 1;
                    foreach (invphoto item in _invPhotos)
                        item.indexNo = i++;
                    invPhotos = _invPhotos;
                    // The list receives a materialized List copy, while invPhotos keeps the
                    // sequence the service returned.
                    flvItemPhotos.FlowItemsSource = invPhotos.ToList();
                }
                else
                {
                    invPhotos = _invPhotos;
                    flvItemPhotos.FlowItemsSource = null;
                }

                // A null result and an empty one are treated alike: both show slNoImage. The
                // delete frame and the select-all row are hidden in every case, so each reload
                // leaves selection mode.
                if (_invPhotos != null && _invPhotos.Count() > 0)
                {
                    slNoImage.IsVisible = false;
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
                else
                {
                    slNoImage.IsVisible = true;
                    frmDeletePhoto.IsVisible = false;
                    stkSelectAll.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                // Failures are written to the log file with a leading newline and then shown to
                // the user, and the method returns without rethrowing.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // The loading dialog is hidden whether the load succeeded, found nothing or
                // failed.
                UserDialogs.Instance.HideLoading();
            }
        }

        private View CreatePhotoItemView()
        {
            // The outer grid is an ExtGrid so that each tile can raise both a long press and a
            // single press.
            var itemGrid = new ExtGrid
            {
                Margin = new Thickness(5),
                Padding = new Thickness(0),
                ColumnSpacing = 5,
                RowSpacing = 0,
                HeightRequest = 100,
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            itemGrid.LongPressActivated += BtnImage_LongPressActivated;
            itemGrid.SinglePress += BtnImage_SinglePress;
            // One fixed 100-unit row matches the 100 by 100 size requested by the frame, image and
            // overlay.
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });

            var photoFrame = new Frame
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

            var contentGrid = new Grid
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

            var photoImage = new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFill,
                HeightRequest = 100,
                WidthRequest = 100
            };
            // The source is bound by name to DisplayItemImage on whatever item the cell is bound
            // to.
            photoImage.SetBinding(Image.SourceProperty, "DisplayItemImage");
            contentGrid.Children.Add(photoImage);

            // The overlay is a 40 percent black layer that dims the photo when the item is
            // checked.
            var checkOverlay = new StackLayout
            {
                Margin = new Thickness(0),
                BackgroundColor = new Color(0, 0, 0, 0.4),
                HeightRequest = 100,
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Its visibility follows the item's IsCheckPhoto value, so changing that value shows
            // or hides the check mark.
            checkOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsCheckPhoto", BindingMode.TwoWay);

            var checkImage = new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFill,
                HeightRequest = 32,
                WidthRequest = 32,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = ImageSource.FromFile("iconRounded.png")
            };
            checkOverlay.Children.Add(checkImage);
            // The overlay is added after the photo in the same grid cell, so it draws on top of
            // the image.
            contentGrid.Children.Add(checkOverlay);

            photoFrame.Content = contentGrid;
            itemGrid.Children.Add(photoFrame);
            return itemGrid;
        }

        #endregion
    }
}
