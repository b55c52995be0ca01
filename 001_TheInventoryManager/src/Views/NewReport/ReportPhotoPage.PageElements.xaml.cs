/*
 * Builds the photo page's whole view tree in code. It creates a title view and a hidden custom
 * bar, a hidden initial-report button, a hidden canvas, Select All and two hidden delete buttons,
 * and the photo list. It also adds an empty-state panel and a hidden loading overlay. The fields
 * set here are the controls that the page's handlers show, hide and fill.
 */
using Acr.UserDialogs;
using DLToolkit.Forms.Controls;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport
{
    public partial class ReportPhotoPage : ContentPage
    {
        private ToolbarItem btnGetPoto;
        private Label lblTitle;
        private Grid grdNavigationBar;
        private Label lblTitlebarText;
        private Button btnInitialReportPhoto;
        private SKCanvasView CaptureimageCanvas;
        private StackLayout stkSelectAll;
        private Image imgCheckAll;
        private Frame frmDeletePhoto;
        private Label lblPhotoCount;
        private Frame frmDeletePhoto1;
        private TapGestureRecognizer btnDeletePhoto;
        private Label lblPhotoCount1;
        private FlowListView flvItemPhotos;
        private StackLayout slNoImage;
        private Label lblNoImage;
        private Grid grdContent;
        private WebView loading;

        /// <summary>
        /// Android gets the font passed in, iOS a fixed name, and any other platform an asset path.
        /// </summary>
        private static string PlatformFontFamily(string androidFont)
        {
            if (Device.RuntimePlatform == Device.Android)
                return androidFont;
            if (Device.RuntimePlatform == Device.iOS)
                return "HelveticaNeue MediumCond";
            return "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";
        }

        private static float PlatformCornerRadius()
        {
            // Corner radius is 30 on Android and 17 elsewhere.
            return Device.RuntimePlatform == Device.Android ? 30f : 17f;
        }

        /// <summary>
        /// Both delete frames share one tap handler. The overlay spans all three body rows with a
        /// negative margin, so it covers the padding too.
        /// </summary>
        void InitializeComponent()
        {
            BackgroundColor = Color.White;

            btnGetPoto = new ToolbarItem
            {
                AutomationId = "btnGetPoto",
                Text = "Get Photo"
            };
            btnGetPoto.Clicked += btnGetPoto_Clicked;
            ToolbarItems.Add(btnGetPoto);

            var titleView = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            lblTitle = new Label
            {
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Photos",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Device.RuntimePlatform == Device.UWP ? Color.Black : Color.White,
                FontFamily = PlatformFontFamily("HelveticaBold")
            };
            titleView.Children.Add(lblTitle);
            NavigationPage.SetTitleView(this, titleView);

            var mainLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            grdNavigationBar = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Start
            };
            grdNavigationBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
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
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Photos",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontFamily = PlatformFontFamily("HelveticaBold")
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
                FontFamily = PlatformFontFamily("HelveticaRegular")
            };
            btnGetPhotoBar.Clicked += btnGetPoto_Clicked;
            Grid.SetRow(btnGetPhotoBar, 0);
            Grid.SetColumn(btnGetPhotoBar, 2);
            grdNavigationBar.Children.Add(btnGetPhotoBar);
            mainLayout.Children.Add(grdNavigationBar);

            var grdBody = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(10, 0, 10, 0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grdBody.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdBody.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdBody.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            btnInitialReportPhoto = new Button
            {
                Margin = new Thickness(0, 0, 0, 10),
                BackgroundColor = Color.FromHex("#004A97"),
                CornerRadius = 5,
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Button)),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Text = "Show photos from initial report",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontFamily = PlatformFontFamily("HelveticaRegular")
            };
            btnInitialReportPhoto.Clicked += BtnInitialReportPhoto_Clicked;
            Grid.SetRow(btnInitialReportPhoto, 0);
            Grid.SetColumn(btnInitialReportPhoto, 0);
            grdBody.Children.Add(btnInitialReportPhoto);

            CaptureimageCanvas = new SKCanvasView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            CaptureimageCanvas.PaintSurface += CaptureimageCanvas_PaintSurface;
            grdBody.Children.Add(CaptureimageCanvas);

            var stkActions = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(stkActions, 1);

            stkSelectAll = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                Padding = new Thickness(0),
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
                FontFamily = PlatformFontFamily("HelveticaRegular")
            });
            stkActions.Children.Add(stkSelectAll);

            frmDeletePhoto = new Frame
            {
                Margin = new Thickness(0, 5, 0, 5),
                Padding = new Thickness(0),
                BackgroundColor = Color.FromHex("#FFFFFF"),
                BorderColor = Color.FromHex("#DB1924"),
                HasShadow = false,
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 120,
                CornerRadius = PlatformCornerRadius()
            };
            Grid.SetRow(frmDeletePhoto, 1);
            var deleteTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            deleteTap.Tapped += btnDeletePhoto_Tapped;
            frmDeletePhoto.GestureRecognizers.Add(deleteTap);

            var frmDeleteInner = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.FromHex("#FFFFFF"),
                BorderColor = Color.FromHex("#DB1924"),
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
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 120
            };
            var grdDeleteIcon = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 40
            };
            grdDeleteIcon.Children.Add(new Frame
            {
                Margin = new Thickness(0, 0, 1, 0),
                Padding = new Thickness(0),
                BackgroundColor = Color.FromHex("#DB1924"),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = PlatformCornerRadius()
            });
            grdDeleteIcon.Children.Add(new Image
            {
                Margin = new Thickness(0, 0, 5, 0),
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "iconTrashItem.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 22
            });
            grdDeleteIcon.Children.Add(new BoxView
            {
                Margin = new Thickness(0, 1),
                CornerRadius = new CornerRadius(0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 12,
                Color = Color.White
            });
            stkDelete.Children.Add(grdDeleteIcon);
            lblPhotoCount = new Label
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Delete",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFontFamily("HelveticaRegular")
            };
            stkDelete.Children.Add(lblPhotoCount);
            frmDeleteInner.Content = stkDelete;
            frmDeletePhoto.Content = frmDeleteInner;
            stkActions.Children.Add(frmDeletePhoto);

            frmDeletePhoto1 = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(1),
                BackgroundColor = Color.Transparent,
                CornerRadius = 15,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 120
            };
            Grid.SetRow(frmDeletePhoto1, 1);
            btnDeletePhoto = new TapGestureRecognizer();
            btnDeletePhoto.Tapped += btnDeletePhoto_Tapped;
            frmDeletePhoto1.GestureRecognizers.Add(btnDeletePhoto);
            var grdDeletePhoto = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grdDeletePhoto.Children.Add(new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.Fill,
                Source = "iconDeletePhoto.png"
            });
            lblPhotoCount1 = new Label
            {
                Margin = new Thickness(0, 0, 15, 4),
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Delete",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFontFamily("HelveticaRegular")
            };
            grdDeletePhoto.Children.Add(lblPhotoCount1);
            frmDeletePhoto1.Content = grdDeletePhoto;
            stkActions.Children.Add(frmDeletePhoto1);
            grdBody.Children.Add(stkActions);

            flvItemPhotos = new FlowListView
            {
                Margin = new Thickness(0),
                FlowColumnMinWidth = 110,
                HasUnevenRows = true,
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100,
                FlowColumnTemplate = new DataTemplate(CreatePhotoItemView)
            };
            flvItemPhotos.SetBinding(FlowListView.FlowItemsSourceProperty, "invPhotos");
            Grid.SetRow(flvItemPhotos, 2);
            grdBody.Children.Add(flvItemPhotos);

            slNoImage = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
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
                VerticalTextAlignment = TextAlignment.Start,
                FontFamily = PlatformFontFamily("HelveticaRegular")
            };
            slNoImage.Children.Add(lblNoImage);
            grdBody.Children.Add(slNoImage);

            grdContent = new Grid
            {
                Margin = new Thickness(-10),
                Padding = new Thickness(0),
                BackgroundColor = Color.FromHex("#A6000000"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(grdContent, 0);
            Grid.SetRowSpan(grdContent, 3);
            var frmLoading = new Frame
            {
                Margin = new Thickness(20, 0, 20, 0),
                Padding = new Thickness(1),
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
                Margin = new Thickness(0),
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
            grdBody.Children.Add(grdContent);

            mainLayout.Children.Add(grdBody);
            Content = mainLayout;
        }
    }
}
