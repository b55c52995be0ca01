/*
 * Builds a photo page's view tree in code. A Get Photo toolbar item and a Get Photo button in a
 * hidden custom navigation bar both lead to btnGetPoto_Clicked. The body grid's first row holds
 * Select All and two delete buttons, all hidden at first. Its second row holds the photo flow
 * list, a no-photo placeholder and a hidden drawing canvas, and a dimmed loading overlay spans
 * both rows. Small helpers choose fonts, colors and corner radii by platform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TheInventoryManager.Extention;
using TheInventoryManager.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Linq;
using SQLite;
using Acr.UserDialogs;
using DLToolkit.Forms.Controls;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SmockAlarmPhotoPage : ContentPage, IDisposable
    {
        #region CONTROLS
        private ToolbarItem btnGetPoto;
        private Label lblTitle;
        private Grid grdNavigationBar;
        private Label lblTitlebarText;
        private StackLayout stkSelectAll;
        private Image imgCheckAll;
        private Frame frmDeletePhoto;
        /// <summary>
        /// Kept as a field, unlike the other tap recognizers; frmDeletePhoto1 has its own
        /// recognizer that leads to the same btnDeletePhoto_Tapped handler.
        /// </summary>
        private TapGestureRecognizer btnDeletePhoto;
        private Label lblPhotoCount;
        private Frame frmDeletePhoto1;
        private Label lblPhotoCount1;
        private FlowListView flvSA_Photos;
        private StackLayout slNoImage;
        private Label lblNoImage;
        private SKCanvasView CaptureimageCanvas;
        private Grid grdContent;
        private WebView loading;
        #endregion


        #region LAYOUT
        //method to build the page layout
        private void InitializeComponent()
        {
            AutomationId = "SmokeAlarmPhotoDrawer";
            BackgroundColor = Color.White;

            btnGetPoto = new ToolbarItem
            {
                AutomationId = "GetPhotosInput",
                Text = "Get Photo"
            };
            btnGetPoto.Clicked += btnGetPoto_Clicked;
            ToolbarItems.Add(btnGetPoto);

            //title view
            var grdTitleView = new Grid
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
                TextColor = PlatformTextColor(Color.Black),
                FontFamily = PlatformFont("HelveticaBold")
            };
            grdTitleView.Children.Add(lblTitle);
            NavigationPage.SetTitleView(this, grdTitleView);

            var stkRoot = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            //navigation bar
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
            var tapBack = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapBack.Tapped += btnBack_Clicked;
            stkBack.GestureRecognizers.Add(tapBack);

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
                TextColor = PlatformTextColor(Color.White),
                FontFamily = PlatformFont("HelveticaBold")
            };
            Grid.SetRow(lblTitlebarText, 0);
            Grid.SetColumn(lblTitlebarText, 1);
            grdNavigationBar.Children.Add(lblTitlebarText);

            var btnTitleGetPhoto = new Button
            {
                AutomationId = "GetPhotosInput",
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Get Photo",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            btnTitleGetPhoto.Clicked += btnGetPoto_Clicked;
            Grid.SetRow(btnTitleGetPhoto, 0);
            Grid.SetColumn(btnTitleGetPhoto, 2);
            grdNavigationBar.Children.Add(btnTitleGetPhoto);

            stkRoot.Children.Add(grdNavigationBar);

            //page body
            var grdBody = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grdBody.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdBody.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var stkActions = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(stkActions, 0);

            //select all
            stkSelectAll = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            var tapSelectAll = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapSelectAll.Tapped += btnSelectAll_Tapped;
            stkSelectAll.GestureRecognizers.Add(tapSelectAll);

            imgCheckAll = new Image
            {
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.Start,
                Source = "icon_UnCheckAns.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 22
            };
            stkSelectAll.Children.Add(imgCheckAll);

            var lblSelectAll = new Label
            {
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Select All",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            stkSelectAll.Children.Add(lblSelectAll);
            stkActions.Children.Add(stkSelectAll);

            //delete button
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
                CornerRadius = PlatformValue(17f, 30f, 17f)
            };
            Grid.SetRow(frmDeletePhoto, 0);
            btnDeletePhoto = new TapGestureRecognizer();
            btnDeletePhoto.Tapped += btnDeletePhoto_Tapped;
            frmDeletePhoto.GestureRecognizers.Add(btnDeletePhoto);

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
                CornerRadius = PlatformValue(17f, 30f, 17f)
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

            var grdTrash = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 40
            };

            var frmTrashBackground = new Frame
            {
                Margin = new Thickness(0, 0, 1, 0),
                Padding = new Thickness(0),
                BackgroundColor = Color.FromHex("#DB1924"),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = PlatformValue(17f, 30f, 17f)
            };
            grdTrash.Children.Add(frmTrashBackground);

            var imgTrash = new Image
            {
                Margin = new Thickness(0, 0, 5, 0),
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "iconTrashItem.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 22
            };
            grdTrash.Children.Add(imgTrash);

            var bxTrashEdge = new BoxView
            {
                Margin = new Thickness(0, 1),
                CornerRadius = new CornerRadius(0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 12,
                Color = Color.White
            };
            grdTrash.Children.Add(bxTrashEdge);
            stkDelete.Children.Add(grdTrash);

            lblPhotoCount = new Label
            {
                Margin = new Thickness(0),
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

            //alternative delete button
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
            Grid.SetRow(frmDeletePhoto1, 0);
            var tapDeletePhoto1 = new TapGestureRecognizer();
            tapDeletePhoto1.Tapped += btnDeletePhoto_Tapped;
            frmDeletePhoto1.GestureRecognizers.Add(tapDeletePhoto1);

            var grdDeletePhoto1 = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var imgDeletePhoto1 = new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.Fill,
                Source = "iconDeletePhoto.png"
            };
            grdDeletePhoto1.Children.Add(imgDeletePhoto1);

            lblPhotoCount1 = new Label
            {
                Margin = new Thickness(0, 0, 15, 4),
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Delete",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            grdDeletePhoto1.Children.Add(lblPhotoCount1);

            frmDeletePhoto1.Content = grdDeletePhoto1;
            stkActions.Children.Add(frmDeletePhoto1);
            grdBody.Children.Add(stkActions);

            //photo list
            flvSA_Photos = new FlowListView
            {
                Margin = new Thickness(0),
                FlowColumnMinWidth = 110,
                HasUnevenRows = true,
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100,
                FlowColumnTemplate = new DataTemplate(LoadPhotoCellTemplate)
            };
            Grid.SetRow(flvSA_Photos, 1);
            grdBody.Children.Add(flvSA_Photos);

            //no image placeholder
            slNoImage = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(slNoImage, 1);

            var imgNoImage = new Image
            {
                HeightRequest = 90,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "icon_NoImage.png",
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 90
            };
            slNoImage.Children.Add(imgNoImage);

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
            grdBody.Children.Add(slNoImage);

            CaptureimageCanvas = new SKCanvasView { IsVisible = false };
            CaptureimageCanvas.PaintSurface += CaptureimageCanvas_PaintSurface;
            grdBody.Children.Add(CaptureimageCanvas);

            //loading overlay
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
            Grid.SetRowSpan(grdContent, 2);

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

            stkRoot.Children.Add(grdBody);
            Content = stkRoot;
        }

        //method to pick a value for the running platform
        private static T PlatformValue<T>(T winPhone, T android, T iOS)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return iOS;
                case "WinPhone":
                    return winPhone;
                // Any other platform, UWP included, gets default(T): a null font or a 0 corner
                // radius.
                default:
                    return default(T);
            }
        }

        //method to pick the font family for the running platform
        private static string PlatformFont(string androidFont)
        {
            return PlatformValue("/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond", androidFont, "HelveticaNeue MediumCond");
        }

        //method to pick the title text color for the running platform
        private static Color PlatformTextColor(Color uwpColor)
        {
            switch (Device.RuntimePlatform)
            {
                // Android and iOS always get white, whatever is passed; only UWP uses the
                // argument.
                case Device.Android:
                case Device.iOS:
                    return Color.White;
                case Device.UWP:
                    return uwpColor;
                default:
                    return Color.Default;
            }
        }
        #endregion

    }
}
