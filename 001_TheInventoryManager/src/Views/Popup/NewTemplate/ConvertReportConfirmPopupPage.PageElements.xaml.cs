/*
 * Builds the whole confirmation popup in code: a header with a title and a close button, a body
 * with a message and a date, checkbox rows of copy options, a progress overlay, and a two-column
 * Close/Continue footer. InitializeComponent creates every control, keeps the ones the rest of the
 * class needs in fields, hooks up the page's tap and click handlers, and assigns Content last. The
 * shared helpers below keep the fonts, the checkbox styling and the accent colour consistent.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace TheInventoryManager.Views.Popup.NewTemplate
{
    public partial class ConvertReportConfirmPopupPage : Rg.Plugins.Popup.Pages.PopupPage, IDisposable
    {
        /// <summary>
        /// Used for both the checkbox tint and the footer button text.
        /// </summary>
        private static readonly Color AccentColor = Color.FromRgb(0, 74, 151);

        private Label lblTitle;
        private ImageButton lblClosePopup;
        private Label lblMessage;
        private Label lblDate;
        private StackLayout slCopyPhoto;
        private CheckBox imgCheck;
        private StackLayout stkCopyOption;
        private StackLayout slCopyCondition;
        private TapGestureRecognizer CheckCondition;
        private CheckBox imgConditionCheck;
        private StackLayout slCopyExtent;
        private TapGestureRecognizer CheckExtent;
        private CheckBox imgExtentCheck;
        private StackLayout slCopyComments;
        private TapGestureRecognizer CheckComment;
        private CheckBox imgCommentsCheck;
        private StackLayout slCopyAns;
        private CheckBox imgCheckAns;
        /// <summary>
        /// Its IsVisible is bound to the overlay grid, so showing this view also reveals the white
        /// overlay that covers the option rows.
        /// </summary>
        private WebView loading;
        private Label lblProcess;
        /// <summary>
        /// Together with lblTotal, this fills one label's FormattedText, so the two values render
        /// as a single line.
        /// </summary>
        private Span lblphotoCount;
        private Span lblTotal;
        private Button bntClose;
        private Button btnContinue;
        private StackLayout bntClose1;
        private StackLayout btnContinue1;

        /// <summary>
        /// The content grid's rows are 50, Auto and 50: header, body and footer. In the body,
        /// optionsGrid and loadingGrid both sit in row 1. loadingGrid is added later, so it draws
        /// on top whenever it is visible.
        /// </summary>
        private void InitializeComponent()
        {
            // Header
            var headerImage = new Image
            {
                Aspect = Aspect.AspectFill,
                Source = "Icon_Header.png"
            };
            Grid.SetRow(headerImage, 0);

            lblTitle = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Confirmation",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            };
            Grid.SetRow(lblTitle, 0);

            lblClosePopup = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 28,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "icon_Close_Popup.png",
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 28
            };
            lblClosePopup.Clicked += lblClosePopup_Tapped;

            var headerLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0, 0, 10, 0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            Grid.SetRow(headerLayout, 0);
            headerLayout.Children.Add(lblTitle);
            headerLayout.Children.Add(lblClosePopup);

            // Message
            lblMessage = new Label
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            };

            lblDate = new Label
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            };

            var messageLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Spacing = 5
            };
            Grid.SetRow(messageLayout, 0);
            messageLayout.Children.Add(lblMessage);
            messageLayout.Children.Add(lblDate);

            // Copy options
            imgCheck = CreateOptionCheckBox(LayoutOptions.CenterAndExpand);
            slCopyPhoto = CreateOptionRow(new TapGestureRecognizer(), btnCheckPhoto_Check, imgCheck, "Copy Photos");
            Grid.SetRow(slCopyPhoto, 0);

            CheckCondition = new TapGestureRecognizer();
            imgConditionCheck = CreateOptionCheckBox(LayoutOptions.CenterAndExpand);
            slCopyCondition = CreateOptionRow(CheckCondition, CheckCondition_Tapped, imgConditionCheck, "Copy Condition");

            CheckExtent = new TapGestureRecognizer();
            imgExtentCheck = CreateOptionCheckBox(LayoutOptions.CenterAndExpand);
            slCopyExtent = CreateOptionRow(CheckExtent, CheckExtent_Tapped, imgExtentCheck, "Copy Extent");

            CheckComment = new TapGestureRecognizer();
            imgCommentsCheck = CreateOptionCheckBox(LayoutOptions.CenterAndExpand);
            slCopyComments = CreateOptionRow(CheckComment, CheckComment_Tapped, imgCommentsCheck, "Copy Comments");

            stkCopyOption = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(stkCopyOption, 1);
            stkCopyOption.Children.Add(slCopyCondition);
            stkCopyOption.Children.Add(slCopyExtent);
            stkCopyOption.Children.Add(slCopyComments);

            imgCheckAns = CreateOptionCheckBox(LayoutOptions.StartAndExpand);
            slCopyAns = CreateOptionRow(new TapGestureRecognizer(), btnCheckAnswer_Check, imgCheckAns, "Copy Answers");
            slCopyAns.IsVisible = false;
            Grid.SetRow(slCopyAns, 2);

            var optionsGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(optionsGrid, 1);
            optionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            optionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            optionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            optionsGrid.Children.Add(slCopyPhoto);
            optionsGrid.Children.Add(stkCopyOption);
            optionsGrid.Children.Add(slCopyAns);

            // Progress
            loading = new WebView
            {
                Margin = new Thickness(0),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsEnabled = false,
                IsVisible = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 50
            };

            lblProcess = new Label
            {
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false,
                Text = "Converting...",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.StartAndExpand,
                FontFamily = PlatformFont("HelveticaBold")
            };

            lblphotoCount = new Span();
            lblTotal = new Span();
            var photoCountText = new FormattedString();
            photoCountText.Spans.Add(lblphotoCount);
            photoCountText.Spans.Add(lblTotal);

            var photoCountLabel = new Label
            {
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.StartAndExpand,
                FormattedText = photoCountText,
                FontFamily = PlatformFont("HelveticaBold")
            };

            var processLayout = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            processLayout.Children.Add(lblProcess);
            processLayout.Children.Add(photoCountLabel);

            var loadingLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 2,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            loadingLayout.Children.Add(loading);
            loadingLayout.Children.Add(processLayout);

            var loadingGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(loadingGrid, 1);
            loadingGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", source: loading));
            loadingGrid.Children.Add(loadingLayout);

            var bodyGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(10, 5, 10, 20),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(bodyGrid, 1);
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            bodyGrid.Children.Add(messageLayout);
            bodyGrid.Children.Add(optionsGrid);
            bodyGrid.Children.Add(loadingGrid);

            // Footer buttons
            bntClose = CreateFooterButton("Close");
            Grid.SetColumn(bntClose, 0);
            bntClose.Clicked += bntClose_Clicked;

            btnContinue = CreateFooterButton("Continue");
            Grid.SetColumn(btnContinue, 1);
            btnContinue.Clicked += btnContinue_Clicked;

            var closeTap = new TapGestureRecognizer();
            closeTap.Tapped += bntClose_Clicked;
            bntClose1 = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(bntClose1, 0);
            bntClose1.GestureRecognizers.Add(closeTap);
            bntClose1.Children.Add(new Label
            {
                FontFamily = "HelveticaRegular",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                Text = "Close",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            });

            var continueTap = new TapGestureRecognizer();
            continueTap.Tapped += btnContinue_Clicked;
            btnContinue1 = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(btnContinue1, 1);
            btnContinue1.GestureRecognizers.Add(continueTap);
            btnContinue1.Children.Add(new Label
            {
                FontFamily = "HelveticaRegular",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                Text = "Continue",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            });

            var horizontalLine = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Color = Color.LightGray
            };
            Grid.SetColumnSpan(horizontalLine, 2);

            var verticalLine = new BoxView
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 1,
                Color = Color.LightGray
            };
            Grid.SetColumn(verticalLine, 0);

            var footerGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(footerGrid, 2);
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            footerGrid.Children.Add(bntClose);
            footerGrid.Children.Add(btnContinue);
            footerGrid.Children.Add(bntClose1);
            footerGrid.Children.Add(btnContinue1);
            footerGrid.Children.Add(horizontalLine);
            footerGrid.Children.Add(verticalLine);

            // Frame and page
            var contentGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            contentGrid.Children.Add(headerImage);
            contentGrid.Children.Add(headerLayout);
            contentGrid.Children.Add(bodyGrid);
            contentGrid.Children.Add(footerGrid);

            var frame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 3,
                Content = contentGrid
            };

            var rootGrid = new Grid
            {
                Margin = new Thickness(20),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 550
            };
            rootGrid.Children.Add(frame);

            Content = rootGrid;
        }

        /// <summary>
        /// The argument is used only on Android. iOS and "WinPhone" get fixed names, and any other
        /// platform gets null.
        /// </summary>
        private static string PlatformFont(string androidFont)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return androidFont;
                case Device.iOS:
                    return "HelveticaNeue MediumCond";
                case "WinPhone":
                    return "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Every option starts checked. Only the vertical alignment differs: the Answers row passes
        /// StartAndExpand.
        /// </summary>
        private static CheckBox CreateOptionCheckBox(LayoutOptions verticalOptions)
        {
            return new CheckBox
            {
                Margin = new Thickness(0),
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsChecked = true,
                VerticalOptions = verticalOptions,
                WidthRequest = 25,
                Color = AccentColor
            };
        }

        /// <summary>
        /// Taps anywhere on the row, label included, raise the handler. Passing the same recognizer
        /// twice would attach the handler twice.
        /// </summary>
        private static StackLayout CreateOptionRow(TapGestureRecognizer tap, EventHandler tapped, CheckBox checkBox, string text)
        {
            var row = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };
            tap.NumberOfTapsRequired = 1;
            tap.Tapped += tapped;
            row.GestureRecognizers.Add(tap);
            row.Children.Add(checkBox);
            row.Children.Add(new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = text,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = PlatformFont("HelveticaRegular")
            });
            return row;
        }

        /// <summary>
        /// On iOS, a 5-unit right margin is added.
        /// </summary>
        private static Button CreateFooterButton(string text)
        {
            return new Button
            {
                BackgroundColor = Color.Transparent,
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Button)),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = text,
                TextColor = AccentColor,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 0, 5, 0) : new Thickness(0),
                FontFamily = PlatformFont("HelveticaRegular")
            };
        }
    }
}
