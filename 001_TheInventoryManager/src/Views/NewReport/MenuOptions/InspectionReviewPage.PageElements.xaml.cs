/*
 * Builds the Inspection Review page's view tree in code: a title view for the platform navigation
 * bar, a hidden custom bar with a back tap area, and a scrollable grid where the review stack and
 * a hidden no-records label share one row. Two static helpers pick a font and a text color per
 * runtime platform.
 */
using System;

using Xamarin.Forms;
using System.Net.Http;
using PCLStorage;
using HtmlAgilityPack;
using Xamarin.Essentials;
using Acr.UserDialogs;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    public partial class InspectionReviewPage : ContentPage, IDisposable
    {
        #region Layout
        private void InitializeComponent()
        {
            BackgroundColor = Color.White;

            // Navigation title view
            lblTitle = new Label
            {
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "Inspection Review",
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = GetPlatformFont("HelveticaBold"),
                TextColor = GetPlatformColor(Color.White, Color.White, Color.Black)
            };

            var grdTitleView = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grdTitleView.Children.Add(lblTitle);
            NavigationPage.SetTitleView(this, grdTitleView);

            // Custom navigation bar
            grdNavigationBar = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grdNavigationBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var imgToolbar = new Image
            {
                Aspect = Aspect.AspectFill,
                Source = ImageSource.FromFile("icon_Toolbar.png")
            };
            Grid.SetRow(imgToolbar, 0);
            Grid.SetColumn(imgToolbar, 0);
            Grid.SetColumnSpan(imgToolbar, 2);
            grdNavigationBar.Children.Add(imgToolbar);

            lblTitlebarText = new Label
            {
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Inspection Review",
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = GetPlatformFont("HelveticaBold"),
                TextColor = GetPlatformColor(Color.White, Color.White, Color.White)
            };
            Grid.SetRow(lblTitlebarText, 0);
            Grid.SetColumn(lblTitlebarText, 0);
            Grid.SetColumnSpan(lblTitlebarText, 2);
            grdNavigationBar.Children.Add(lblTitlebarText);

            var slBack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(slBack, 0);
            Grid.SetColumn(slBack, 0);

            var tapBack = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapBack.Tapped += btnBack_Clicked;
            slBack.GestureRecognizers.Add(tapBack);

            var imgBack = new Image
            {
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = ImageSource.FromFile("iconBackArrow.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 18
            };
            Grid.SetRow(imgBack, 0);
            Grid.SetColumn(imgBack, 0);
            slBack.Children.Add(imgBack);
            grdNavigationBar.Children.Add(slBack);

            // Inspection review content
            var grdContent = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(10, 0, 10, 0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grdContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            slInspView = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(slInspView, 0);
            grdContent.Children.Add(slInspView);

            lblNoRecords = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false,
                Text = "No inspection review available.",
                TextColor = Color.LightGray,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = GetPlatformFont("HelveticaRegular")
            };
            Grid.SetRow(lblNoRecords, 0);
            grdContent.Children.Add(lblNoRecords);

            var svContent = new ScrollView
            {
                Padding = new Thickness(0, 0, 0, 20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Always,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                Content = grdContent
            };

            var slMain = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            slMain.Children.Add(grdNavigationBar);
            slMain.Children.Add(svContent);

            Content = slMain;
        }

        /// <summary>
        /// Android gets the passed name; platforms not listed get null, which leaves the control's
        /// default font.
        /// </summary>
        private static string GetPlatformFont(string androidFont)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return androidFont;
                case Device.iOS:
                    return "HelveticaNeue MediumCond";
                case Device.UWP:
                    return "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";
                default:
                    return null;
            }
        }

        private static Color GetPlatformColor(Color androidColor, Color iosColor, Color uwpColor)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return androidColor;
                case Device.iOS:
                    return iosColor;
                case Device.UWP:
                    return uwpColor;
                default:
                    return Color.Default;
            }
        }
        #endregion
    }
}
