/*
 * Builds the whole meter photo page in code: a title view, a hidden custom navigation bar, the
 * select-all and delete controls, a photo grid, an empty-state placeholder, a hidden Skia canvas
 * and a dimmed loading overlay. Most controls start hidden and are kept in fields so other members
 * can show or hide them.
 */
using DLToolkit.Forms.Controls;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class MeterPhotoPage : ContentPage, IDisposable
    {
        #region *** Layout ***

        /// <summary>
        /// The toolbar item and the navigation bar button both use the same click handler. The
        /// loading overlay spans all three content rows.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = Color.White;

            #region Toolbar
            btnGetPoto = new ToolbarItem { Text = "Get Photo" };
            btnGetPoto.Clicked += btnGetPoto_Clicked;
            ToolbarItems.Add(btnGetPoto);
            #endregion

            #region Title View
            Grid titleView = new Grid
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
                TextColor = PlatformValue<Color>(ForPlatform("Android", "White"), ForPlatform("iOS", "White"), ForPlatform("UWP", "Black")),
                FontFamily = PlatformFont("HelveticaBold")
            };
            titleView.Children.Add(lblTitle);
            NavigationPage.SetTitleView(this, titleView);
            #endregion

            StackLayout pageLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            #region Navigation Bar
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

            Image toolbarImage = new Image
            {
                Aspect = Aspect.AspectFill,
                Source = "icon_Toolbar.png"
            };
            Grid.SetRow(toolbarImage, 0);
            Grid.SetColumn(toolbarImage, 0);
            Grid.SetColumnSpan(toolbarImage, 3);
            grdNavigationBar.Children.Add(toolbarImage);

            StackLayout backLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(backLayout, 0);
            Grid.SetColumn(backLayout, 0);
            TapGestureRecognizer backTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            backTap.Tapped += btnBack_Clicked;
            backLayout.GestureRecognizers.Add(backTap);
            Image backImage = new Image
            {
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "iconBackArrow.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 18
            };
            Grid.SetRow(backImage, 0);
            backLayout.Children.Add(backImage);
            grdNavigationBar.Children.Add(backLayout);

            lblTitlebarText = new Label
            {
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Photos",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = PlatformValue<Color>(ForPlatform("Android", "White"), ForPlatform("iOS", "White"), ForPlatform("UWP", "White")),
                FontFamily = PlatformFont("HelveticaBold")
            };
            Grid.SetRow(lblTitlebarText, 0);
            Grid.SetColumn(lblTitlebarText, 1);
            grdNavigationBar.Children.Add(lblTitlebarText);

            Button getPhotoButton = new Button
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Get Photo",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            getPhotoButton.Clicked += btnGetPoto_Clicked;
            Grid.SetRow(getPhotoButton, 0);
            Grid.SetColumn(getPhotoButton, 2);
            grdNavigationBar.Children.Add(getPhotoButton);

            pageLayout.Children.Add(grdNavigationBar);
            #endregion

            #region Content
            Grid contentGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(10, 0, 10, 0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            btnInitialReportPhoto = new Button
            {
                Margin = new Thickness(0, 0, 0, 10),
                BackgroundColor = Color.FromHex("#004A97"),
                CornerRadius = 5,
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Button)),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Text = "View Check In Photos",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            btnInitialReportPhoto.Clicked += BtnInitialReportPhoto_Clicked;
            Grid.SetRow(btnInitialReportPhoto, 0);
            Grid.SetColumn(btnInitialReportPhoto, 0);
            contentGrid.Children.Add(btnInitialReportPhoto);

            #region Select All / Delete
            StackLayout actionsLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(actionsLayout, 1);

            stkSelectAll = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            TapGestureRecognizer selectAllTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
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
            actionsLayout.Children.Add(stkSelectAll);

            frmDeletePhoto = new Frame
            {
                Margin = new Thickness(0, 5, 0, 5),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                BorderColor = Color.FromHex("#DB1924"),
                HasShadow = false,
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 120,
                CornerRadius = PlatformValue<float>(ForPlatform("WinPhone", "17"), ForPlatform("Android", "30"), ForPlatform("iOS", "17"))
            };
            Grid.SetRow(frmDeletePhoto, 1);
            btnDeletePhoto = new TapGestureRecognizer();
            btnDeletePhoto.Tapped += btnDeletePhoto_Tapped;
            frmDeletePhoto.GestureRecognizers.Add(btnDeletePhoto);

            Frame deleteInnerFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                BorderColor = Color.FromHex("#DB1924"),
                HasShadow = false,
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 120,
                CornerRadius = PlatformValue<float>(ForPlatform("WinPhone", "17"), ForPlatform("Android", "30"), ForPlatform("iOS", "17"))
            };

            StackLayout deleteLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 120
            };

            Grid trashGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 40
            };
            trashGrid.Children.Add(new Frame
            {
                Margin = new Thickness(0, 0, 1, 0),
                Padding = new Thickness(0),
                BackgroundColor = Color.FromHex("#DB1924"),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = PlatformValue<float>(ForPlatform("WinPhone", "17"), ForPlatform("Android", "30"), ForPlatform("iOS", "17"))
            });
            trashGrid.Children.Add(new Image
            {
                Margin = new Thickness(0, 0, 5, 0),
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "iconTrashItem.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 22
            });
            trashGrid.Children.Add(new BoxView
            {
                Margin = new Thickness(0, 1),
                CornerRadius = new CornerRadius(0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 12,
                Color = Color.White
            });
            deleteLayout.Children.Add(trashGrid);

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
            deleteLayout.Children.Add(lblPhotoCount);

            deleteInnerFrame.Content = deleteLayout;
            frmDeletePhoto.Content = deleteInnerFrame;
            actionsLayout.Children.Add(frmDeletePhoto);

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
            TapGestureRecognizer deletePhotoTap = new TapGestureRecognizer();
            deletePhotoTap.Tapped += btnDeletePhoto_Tapped;
            frmDeletePhoto1.GestureRecognizers.Add(deletePhotoTap);

            Grid deletePhotoGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            deletePhotoGrid.Children.Add(new Image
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
                FontFamily = PlatformFont("HelveticaRegular")
            };
            deletePhotoGrid.Children.Add(lblPhotoCount1);
            frmDeletePhoto1.Content = deletePhotoGrid;
            actionsLayout.Children.Add(frmDeletePhoto1);

            contentGrid.Children.Add(actionsLayout);
            #endregion

            #region Photo List
            flvMetet_Photos = new FlowListView
            {
                Margin = new Thickness(0),
                FlowColumnMinWidth = 110,
                HasUnevenRows = true,
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowHeight = 110,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100,
                FlowColumnTemplate = CreatePhotoItemTemplate()
            };
            Grid.SetRow(flvMetet_Photos, 2);
            contentGrid.Children.Add(flvMetet_Photos);
            #endregion

            #region No Image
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
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            slNoImage.Children.Add(lblNoImage);
            contentGrid.Children.Add(slNoImage);
            #endregion

            CaptureimageCanvas = new SKCanvasView { IsVisible = false };
            CaptureimageCanvas.PaintSurface += CaptureimageCanvas_PaintSurface;
            contentGrid.Children.Add(CaptureimageCanvas);

            #region Loading Overlay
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

            Frame loadingFrame = new Frame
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
            Grid.SetRow(loadingFrame, 0);
            Grid.SetRowSpan(loadingFrame, 2);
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
            loadingFrame.Content = loading;
            grdContent.Children.Add(loadingFrame);
            contentGrid.Children.Add(grdContent);
            #endregion

            pageLayout.Children.Add(contentGrid);
            #endregion

            Content = pageLayout;
        }

        /// <summary>
        /// Font family per platform.
        /// </summary>
        /// <param name="androidFont">Android font.</param>
        private static string PlatformFont(string androidFont)
        {
            // Android uses the caller's font name, while the other platforms get fixed names.
            OnPlatform<string> fontFamily = new OnPlatform<string>
            {
                WinPhone = "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond",
                Android = androidFont,
                iOS = "HelveticaNeue MediumCond"
            };
            // The implicit conversion from OnPlatform<string> picks the entry for the running
            // platform.
            return fontFamily;
        }

        /// <summary>
        /// Value per platform.
        /// </summary>
        /// <param name="platformValues">Platform values.</param>
        private static T PlatformValue<T>(params On[] platformValues)
        {
            // Each entry comes from ForPlatform, which names exactly one platform.
            OnPlatform<T> onPlatform = new OnPlatform<T>();
            foreach (On platformValue in platformValues)
            {
                onPlatform.Platforms.Add(platformValue);
            }
            return onPlatform;
        }

        private static On ForPlatform(string platform, string value)
        {
            return new On { Platform = new List<string> { platform }, Value = value };
        }

        #endregion
    }
}
