/*
 * Builds the photo page's layout in code, wires taps and clicks to handlers, and registers each
 * named control.
 */
using System;
using DLToolkit.Forms.Controls;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class KeyExchangePhotoPage : ContentPage, IDisposable
    {
        #region Layout
        /// <summary>
        /// The loading overlay spans all three content rows and is added last, so it draws above
        /// the photo list.
        /// </summary>
        private void InitializeComponent()
        {
            var deleteRed = Color.FromRgb(219, 25, 36);

            string PlatformFont(string androidFont)
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        return androidFont;
                    case Device.UWP:
                        return "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";
                    default:
                        return "HelveticaNeue MediumCond";
                }
            }

            Color PlatformTitleColor(Color uwpColor)
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                    case Device.iOS:
                        return Color.White;
                    case Device.UWP:
                        return uwpColor;
                    default:
                        return Color.Default;
                }
            }

            float PlatformCornerRadius()
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        return 30f;
                    case Device.iOS:
                    case "WinPhone":
                        return 17f;
                    default:
                        return 0f;
                }
            }

            BackgroundColor = Color.White;

            #region Toolbar and title
            btnGetPhoto = new ToolbarItem { Text = "Get Photo" };
            btnGetPhoto.Clicked += btnGetPhoto_Clicked;
            ToolbarItems.Add(btnGetPhoto);

            var titleGrid = new Grid
            {
                Margin = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            lblTitle = new Label
            {
                Margin = 0,
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Photos",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = PlatformTitleColor(Color.Black),
                FontFamily = PlatformFont("HelveticaBold")
            };
            titleGrid.Children.Add(lblTitle);
            NavigationPage.SetTitleView(this, titleGrid);
            #endregion

            #region Navigation bar
            grdNavigationBar = new Grid
            {
                Margin = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Start
            };
            grdNavigationBar.RowDefinitions.Add(new RowDefinition { Height = 60 });
            grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var imgToolbar = new Image
            {
                Aspect = Aspect.AspectFill,
                Source = "icon_Toolbar.png"
            };
            Grid.SetRow(imgToolbar, 0);
            Grid.SetColumn(imgToolbar, 0);
            Grid.SetColumnSpan(imgToolbar, 3);
            grdNavigationBar.Children.Add(imgToolbar);

            var stkBack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(stkBack, 0);
            Grid.SetColumn(stkBack, 0);
            var backTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            backTap.Tapped += btnBack_Clicked;
            stkBack.GestureRecognizers.Add(backTap);
            var imgBack = new Image
            {
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "iconBackArrow.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 18
            };
            Grid.SetRow(imgBack, 0);
            stkBack.Children.Add(imgBack);
            grdNavigationBar.Children.Add(stkBack);

            lblTitlebarText = new Label
            {
                Margin = 0,
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Photos",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = PlatformTitleColor(Color.White),
                FontFamily = PlatformFont("HelveticaBold")
            };
            Grid.SetRow(lblTitlebarText, 0);
            Grid.SetColumn(lblTitlebarText, 1);
            grdNavigationBar.Children.Add(lblTitlebarText);

            var btnGetPhotoBar = new Button
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Get Photo",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            Grid.SetRow(btnGetPhotoBar, 0);
            Grid.SetColumn(btnGetPhotoBar, 2);
            btnGetPhotoBar.Clicked += btnGetPhoto_Clicked;
            grdNavigationBar.Children.Add(btnGetPhotoBar);
            #endregion

            #region Content grid
            var grdMain = new Grid
            {
                Margin = 0,
                Padding = new Thickness(10, 0, 10, 0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grdMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            btnInitialReportPhoto = new Button
            {
                Margin = new Thickness(0, 0, 0, 10),
                BackgroundColor = Color.FromRgb(0, 74, 151),
                CornerRadius = 5,
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Button)),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Text = "Show photos from initial report",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            Grid.SetRow(btnInitialReportPhoto, 0);
            Grid.SetColumn(btnInitialReportPhoto, 0);
            btnInitialReportPhoto.Clicked += BtnInitialReportPhoto_Clicked;
            grdMain.Children.Add(btnInitialReportPhoto);
            #endregion

            #region Select all and delete
            var stkActions = new StackLayout
            {
                Margin = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(stkActions, 1);

            stkSelectAll = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                Padding = 0,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            var selectAllTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            selectAllTap.Tapped += btnSelectAll_Tapped;
            stkSelectAll.GestureRecognizers.Add(selectAllTap);
            imgCheckAll = new Image
            {
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.Start,
                Source = "icon_UnCheckAns.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 22
            };
            stkSelectAll.Children.Add(imgCheckAll);
            stkSelectAll.Children.Add(new Label
            {
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Select All",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            });
            stkActions.Children.Add(stkSelectAll);

            frmDeletePhoto = new Frame
            {
                Margin = new Thickness(0, 5, 0, 5),
                Padding = 0,
                BackgroundColor = Color.White,
                BorderColor = deleteRed,
                HasShadow = false,
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 120,
                CornerRadius = PlatformCornerRadius()
            };
            btnDeletePhoto = new TapGestureRecognizer();
            btnDeletePhoto.Tapped += btnDeletePhoto_Tapped;
            frmDeletePhoto.GestureRecognizers.Add(btnDeletePhoto);

            var frmDeleteInner = new Frame
            {
                Margin = 0,
                Padding = 0,
                BackgroundColor = Color.White,
                BorderColor = deleteRed,
                HasShadow = false,
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 120,
                CornerRadius = PlatformCornerRadius()
            };
            var stkDelete = new StackLayout
            {
                Margin = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 120
            };
            var grdTrash = new Grid
            {
                Margin = 0,
                Padding = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 40
            };
            grdTrash.Children.Add(new Frame
            {
                Margin = new Thickness(0, 0, 1, 0),
                Padding = 0,
                BackgroundColor = deleteRed,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = PlatformCornerRadius()
            });
            grdTrash.Children.Add(new Image
            {
                Margin = new Thickness(0, 0, 5, 0),
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "iconTrashItem.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 22
            });
            grdTrash.Children.Add(new BoxView
            {
                Margin = new Thickness(0, 1),
                CornerRadius = 0,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 12,
                Color = Color.White
            });
            stkDelete.Children.Add(grdTrash);
            lblPhotoCount = new Label
            {
                Margin = 0,
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Delete",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            stkDelete.Children.Add(lblPhotoCount);
            frmDeleteInner.Content = stkDelete;
            frmDeletePhoto.Content = frmDeleteInner;
            stkActions.Children.Add(frmDeletePhoto);

            frmDeletePhoto1 = new Frame
            {
                Margin = 0,
                Padding = 1,
                BackgroundColor = Color.Transparent,
                CornerRadius = 15,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = 120
            };
            Grid.SetRow(frmDeletePhoto1, 1);
            var deletePhotoTap = new TapGestureRecognizer();
            deletePhotoTap.Tapped += btnDeletePhoto_Tapped;
            frmDeletePhoto1.GestureRecognizers.Add(deletePhotoTap);
            var grdDeletePhoto = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grdDeletePhoto.Children.Add(new Image
            {
                Margin = 0,
                Aspect = Aspect.Fill,
                Source = "iconDeletePhoto.png"
            });
            lblPhotoCount1 = new Label
            {
                Margin = new Thickness(0, 0, 15, 5),
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Delete",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            grdDeletePhoto.Children.Add(lblPhotoCount1);
            frmDeletePhoto1.Content = grdDeletePhoto;
            stkActions.Children.Add(frmDeletePhoto1);
            grdMain.Children.Add(stkActions);
            #endregion

            #region Photo list
            flvKeys_Photos = new FlowListView
            {
                Margin = 0,
                FlowColumnMinWidth = 110,
                HasUnevenRows = true,
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100
            };
            Grid.SetRow(flvKeys_Photos, 2);
            var photoTemplate = CreatePhotoItemTemplate();
            #endregion

            #region No image, canvas and loading
            slNoImage = new StackLayout
            {
                Margin = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(slNoImage, 2);
            slNoImage.Children.Add(new Image
            {
                HeightRequest = 90,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "icon_NoImage.png",
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 90
            });
            lblNoImage = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "No photo available.",
                TextColor = Color.LightGray,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            slNoImage.Children.Add(lblNoImage);

            CaptureimageCanvas = new SKCanvasView { IsVisible = false };
            CaptureimageCanvas.PaintSurface += CaptureimageCanvas_PaintSurface;

            grdContent = new Grid
            {
                Margin = -10,
                Padding = 0,
                BackgroundColor = Color.FromRgba(0, 0, 0, 166),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(grdContent, 0);
            Grid.SetRowSpan(grdContent, 3);
            var frmLoading = new Frame
            {
                Margin = new Thickness(20, 0, 20, 0),
                Padding = 1,
                BackgroundColor = Color.White,
                CornerRadius = 10,
                HasShadow = false,
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 60
            };
            Grid.SetRow(frmLoading, 0);
            Grid.SetRowSpan(frmLoading, 2);
            loading = new WebView
            {
                Margin = 0,
                BackgroundColor = Color.Transparent,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsEnabled = false,
                IsVisible = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 50
            };
            frmLoading.Content = loading;
            grdContent.Children.Add(frmLoading);
            #endregion

            var stkPage = new StackLayout
            {
                Margin = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            flvKeys_Photos.FlowColumnTemplate = photoTemplate;
            grdMain.Children.Add(flvKeys_Photos);
            grdMain.Children.Add(slNoImage);
            grdMain.Children.Add(CaptureimageCanvas);
            grdMain.Children.Add(grdContent);

            stkPage.Children.Add(grdNavigationBar);
            stkPage.Children.Add(grdMain);

            #region Names
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            void RegisterName(string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }
            RegisterName("btnGetPhoto", btnGetPhoto);
            RegisterName("lblTitle", lblTitle);
            RegisterName("grdNavigationBar", grdNavigationBar);
            RegisterName("lblTitlebarText", lblTitlebarText);
            RegisterName("btnInitialReportPhoto", btnInitialReportPhoto);
            RegisterName("stkSelectAll", stkSelectAll);
            RegisterName("imgCheckAll", imgCheckAll);
            RegisterName("frmDeletePhoto", frmDeletePhoto);
            RegisterName("btnDeletePhoto", btnDeletePhoto);
            RegisterName("lblPhotoCount", lblPhotoCount);
            RegisterName("frmDeletePhoto1", frmDeletePhoto1);
            RegisterName("lblPhotoCount1", lblPhotoCount1);
            RegisterName("flvKeys_Photos", flvKeys_Photos);
            RegisterName("slNoImage", slNoImage);
            RegisterName("lblNoImage", lblNoImage);
            RegisterName("CaptureimageCanvas", CaptureimageCanvas);
            RegisterName("grdContent", grdContent);
            RegisterName("loading", loading);
            #endregion

            Content = stkPage;
        }
        #endregion
    }
}
