/*
 * Builds the issue draft page in code instead of XAML. It has a title view with Camera, Gallery
 * and Save buttons, a hidden custom navigation bar with a second copy of those buttons, the title,
 * issue title and fault detail editors, an Include Photos check row, and a hidden photo grid with
 * its empty message. The controls are kept in fields so that other methods of the class can read
 * their text and show or hide them. The static helpers give each kind of control its shared style.
 */
using System;
using System.Collections.Generic;
using DLToolkit.Forms.Controls;
using TheInventoryManager.Extention;
using TheInventoryManager.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions.FixFloPages
{
	public partial class AddIssueDraftPage : ContentPage, IDisposable
	{

        /// <summary>
        /// In both copies the Camera and Gallery buttons start hidden and Save starts visible; each
        /// pair runs the same handler.
        /// </summary>
        private StackLayout btnCamera;
        private StackLayout btnCameraGallary;
        private StackLayout btnSave;
        private Grid grdNavigationBar;
        private Label lblTitlebarText;
        private StackLayout btnCamera1;
        private StackLayout btnCameraGallary1;
        private StackLayout btnSave1;
        private ScrollView scrContent;
        private Grid grdContains;
        private ExtEditor txtTitle;
        private ExtEditor txtIssueTitle;
        private Image btnDictionary;
        private ExtEditor txtIssueNote;
        private CheckBox imgCheckAll;
        private Grid grdFooter;
        private FlowListView flvItemPhotos;
        private StackLayout slNoPhotos;

		/// <summary>
		/// Builds the whole layout; nothing is loaded here.
		/// </summary>
		public AddIssueDraftPage()
        {
			InitializeComponent();            
		}

        #region Layout
        /// <summary>
        /// The title field is hidden and shares row 0 with the issue title, so only the issue title
        /// shows there. The check box is disabled and is toggled through the tap on its row. The
        /// photo grid binds to invphotos on the binding context.
        /// </summary>
        private void InitializeComponent()
        {
            AutomationId = "AddIssueDraftDrawer";
            BackgroundColor = Color.White;

            var titleView = new Grid
            {
                Margin = 0,
                Padding = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            titleView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var titleLabel = new Label
            {
                Margin = 0,
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Add Fixflo Issue",
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = HelveticaFont("HelveticaBold"),
                TextColor = Device.RuntimePlatform == Device.UWP ? Color.Black : Color.White
            };
            Grid.SetColumn(titleLabel, 0);
            titleView.Children.Add(titleLabel);

            btnCamera = CreateToolbarButton("CameraInput", "icon_Photo_White.png", "Camera", false, btnCamera_Clicked);
            btnCameraGallary = CreateToolbarButton("GalleryInput", "iconGallaryWhite.png", "Gallery", false, btnGallary_Clicked);
            btnSave = CreateToolbarButton("SaveInput", "iconSaveItem.png", "Save", true, btnSaveItem_Clicked);
            var titleButtons = CreateToolbarGrid(new Thickness(0), new Thickness(0), btnCamera, btnCameraGallary, btnSave);
            Grid.SetColumn(titleButtons, 1);
            titleView.Children.Add(titleButtons);

            NavigationPage.SetTitleView(this, titleView);

            var root = new StackLayout
            {
                Margin = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            grdNavigationBar = new Grid
            {
                Margin = 0,
                Padding = 0,
                ColumnSpacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Start
            };
            grdNavigationBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var toolbarImage = new Image
            {
                Aspect = Aspect.AspectFill,
                Source = "icon_Toolbar.png"
            };
            Grid.SetRow(toolbarImage, 0);
            Grid.SetColumn(toolbarImage, 0);
            Grid.SetColumnSpan(toolbarImage, 2);
            grdNavigationBar.Children.Add(toolbarImage);

            var backButton = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(backButton, 0);
            Grid.SetColumn(backButton, 0);
            var backTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            backTap.Tapped += btnBack_Clicked;
            backButton.GestureRecognizers.Add(backTap);
            var backImage = new Image
            {
                HeightRequest = 18,
                WidthRequest = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "iconBackArrow.png"
            };
            Grid.SetRow(backImage, 0);
            Grid.SetColumn(backImage, 0);
            backButton.Children.Add(backImage);
            grdNavigationBar.Children.Add(backButton);

            lblTitlebarText = new Label
            {
                Margin = 0,
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "Add Fixflo Issue",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontFamily = HelveticaFont("HelveticaBold")
            };
            Grid.SetRow(lblTitlebarText, 0);
            Grid.SetColumn(lblTitlebarText, 0);
            Grid.SetColumnSpan(lblTitlebarText, 2);
            grdNavigationBar.Children.Add(lblTitlebarText);

            btnCamera1 = CreateToolbarButton("CameraInput", "icon_Photo_White.png", "Camera", false, btnCamera_Clicked);
            btnCameraGallary1 = CreateToolbarButton("GalleryInput", "iconGallaryWhite.png", "Gallery", false, btnGallary_Clicked);
            btnSave1 = CreateToolbarButton("SaveInput", "iconSaveItem.png", "Save", true, btnSaveItem_Clicked);
            var navigationButtons = CreateToolbarGrid(new Thickness(0, 3, 0, 0), new Thickness(0, 0, 10, 0), btnCamera1, btnCameraGallary1, btnSave1);
            Grid.SetRow(navigationButtons, 0);
            Grid.SetColumn(navigationButtons, 1);
            grdNavigationBar.Children.Add(navigationButtons);

            root.Children.Add(grdNavigationBar);

            scrContent = new ScrollView
            {
                Margin = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Always,
                VerticalOptions = LayoutOptions.StartAndExpand,
                VerticalScrollBarVisibility = ScrollBarVisibility.Always
            };

            var scrollBody = new StackLayout
            {
                Margin = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            grdContains = new Grid
            {
                Margin = 0,
                Padding = new Thickness(10, 5, 10, 0),
                ColumnSpacing = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 15
            };
            grdContains.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdContains.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdContains.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdContains.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var titleSection = CreateFieldSection(false);
            Grid.SetRow(titleSection, 0);
            titleSection.Children.Add(CreateFieldLabel("Title (e.g. Tenant/Occupier)"));
            txtTitle = CreateEditor("ItemTitleInput");
            txtTitle.AutoSize = EditorAutoSizeOption.TextChanges;
            txtTitle.ClassId = "txtTitle";
            titleSection.Children.Add(txtTitle);
            grdContains.Children.Add(titleSection);

            var issueTitleSection = CreateFieldSection(true);
            Grid.SetRow(issueTitleSection, 0);
            issueTitleSection.Children.Add(CreateFieldLabel("Issue Title"));
            txtIssueTitle = CreateEditor("ItemColorInput");
            txtIssueTitle.AutoSize = EditorAutoSizeOption.TextChanges;
            txtIssueTitle.ClassId = "txtIssueTitle";
            issueTitleSection.Children.Add(txtIssueTitle);
            grdContains.Children.Add(issueTitleSection);

            var issueNoteSection = CreateFieldSection(true);
            Grid.SetRow(issueNoteSection, 1);
            var issueNoteHeader = new StackLayout
            {
                Margin = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            issueNoteHeader.Children.Add(CreateFieldLabel("Fault Detail"));
            btnDictionary = new Image
            {
                AutomationId = "btnDictionary",
                HeightRequest = 32,
                WidthRequest = 32,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = "icon_NotesList.png"
            };
            var dictionaryTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            dictionaryTap.Tapped += btnDictionary_Tapped;
            btnDictionary.GestureRecognizers.Add(dictionaryTap);
            issueNoteHeader.Children.Add(btnDictionary);
            issueNoteSection.Children.Add(issueNoteHeader);
            txtIssueNote = CreateEditor("ItemIssueNoteInput");
            txtIssueNote.HeightRequest = 100;
            issueNoteSection.Children.Add(txtIssueNote);
            grdContains.Children.Add(issueNoteSection);

            var includePhotoSection = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                Padding = 0,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            Grid.SetRow(includePhotoSection, 2);
            var includePhotoTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            includePhotoTap.Tapped += btnIncludePhoto_Tapped;
            includePhotoSection.GestureRecognizers.Add(includePhotoTap);
            imgCheckAll = new CheckBox
            {
                Margin = 0,
                HeightRequest = 25,
                WidthRequest = 25,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsChecked = false,
                IsEnabled = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.FromRgb(0, 74, 151)
            };
            includePhotoSection.Children.Add(imgCheckAll);
            includePhotoSection.Children.Add(new Label
            {
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Include Photos",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = HelveticaFont("HelveticaRegular")
            });
            grdContains.Children.Add(includePhotoSection);

            grdFooter = new Grid
            {
                Margin = 0,
                Padding = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(grdFooter, 3);
            grdFooter.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            flvItemPhotos = new FlowListView
            {
                Margin = 0,
                FlowColumnMinWidth = 110,
                HasUnevenRows = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowHeight = 110,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(flvItemPhotos, 0);
            flvItemPhotos.SetBinding(ListView.ItemsSourceProperty, "invphotos");
            flvItemPhotos.FlowColumnTemplate = LoadDataTemplate();
            grdFooter.Children.Add(flvItemPhotos);

            slNoPhotos = new StackLayout
            {
                Margin = 0,
                Padding = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                Spacing = 0,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(slNoPhotos, 0);
            slNoPhotos.Children.Add(new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "No photos have been added to this item.",
                TextColor = Color.LightGray,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = HelveticaFont("HelveticaRegular")
            });
            grdFooter.Children.Add(slNoPhotos);

            grdContains.Children.Add(grdFooter);
            scrollBody.Children.Add(grdContains);
            scrContent.Content = scrollBody;
            root.Children.Add(scrContent);

            Content = root;
        }

        /// <summary>
        /// Android uses the name passed in; iOS always gets HelveticaNeue MediumCond, so bold and
        /// regular look the same there; other platforms load the font from the bundled file.
        /// </summary>
        private static string HelveticaFont(string androidFont)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return androidFont;
                case Device.iOS:
                    return "HelveticaNeue MediumCond";
                default:
                    return "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";
            }
        }

        /// <summary>
        /// Puts the three buttons into auto-width columns in the order camera, gallery, save,
        /// pushed to the end of the row.
        /// </summary>
        private static Grid CreateToolbarGrid(Thickness margin, Thickness padding, StackLayout camera, StackLayout gallery, StackLayout save)
        {
            var grid = new Grid
            {
                Margin = margin,
                Padding = padding,
                ColumnSpacing = 15,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(camera, 0);
            grid.Children.Add(camera);
            Grid.SetColumn(gallery, 1);
            grid.Children.Add(gallery);
            Grid.SetColumn(save, 2);
            grid.Children.Add(save);
            return grid;
        }

        /// <summary>
        /// A StackLayout acts as a button: a single-tap recognizer runs the handler, and a 25 by 25
        /// icon sits above a white caption.
        /// </summary>
        private static StackLayout CreateToolbarButton(string automationId, string icon, string text, bool isVisible, EventHandler tapped)
        {
            var button = new StackLayout
            {
                Margin = 0,
                Padding = 0,
                AutomationId = automationId,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = isVisible,
                Spacing = 1,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += tapped;
            button.GestureRecognizers.Add(tap);
            button.Children.Add(new Image
            {
                HeightRequest = 25,
                WidthRequest = 25,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = icon
            });
            button.Children.Add(new Label
            {
                Margin = 0,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = text,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontFamily = HelveticaFont("HelveticaRegular")
            });
            return button;
        }

        /// <summary>
        /// isVisible sets the starting visibility of the vertical field block; hidden blocks keep
        /// their row but show nothing.
        /// </summary>
        private static StackLayout CreateFieldSection(bool isVisible)
        {
            return new StackLayout
            {
                Margin = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = isVisible,
                Orientation = StackOrientation.Vertical,
                Spacing = 2,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
        }

        private static Label CreateFieldLabel(string text)
        {
            return new Label
            {
                Margin = 0,
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = text,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = HelveticaFont("HelveticaBold")
            };
        }

        private static ExtEditor CreateEditor(string automationId)
        {
            return new ExtEditor
            {
                Margin = 0,
                AutomationId = automationId,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Editor)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                PlaceholderColor = Color.LightGray,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontFamily = HelveticaFont("HelveticaRegular")
            };
        }
        #endregion

    }
}
