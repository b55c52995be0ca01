/*
 * Builds the search report page in code: a title view, a hidden navigation bar, three framed
 * filter rows (database picker, search text, option picker) with Show All and Search buttons, a
 * hidden results grid with select-all, delete and a list, a hidden no-results message, and a
 * loading view. Taps, picker changes, entry completion and list taps are wired to handlers here.
 */
using Acr.UserDialogs;
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Data;
using System.Threading.Tasks;
using Xamarin.Essentials;
using TheInventoryManager.Extention;
using System.Net.Http.Headers;
using TheInventoryManager.Services;
using TheInventoryManager.Views.MasterPage;
using Rg.Plugins.Popup.Extensions;
using Plugin.Settings;

namespace TheInventoryManager.Views.SearchReport
{
	/// <summary>
	/// Class for SearchReport Page
	/// </summary>
	public partial class SearchReportPage : ContentPage, IDisposable
    {
		Label lblTitle;
		Grid grdNavigationBar;
		Label lblTitlebarText;
		Frame frmDabaseOption;
		Label lblDatabase;
		/// <summary>
		/// Added to its grid without a cell, so it sits in column 0, while drpOption is placed in
		/// column 1.
		/// </summary>
		ExtPicker drpDatabase;
		Frame frmSearch;
		Entry txtSearch;
		Frame frmOption;
		Label lblOption;
		ExtPicker drpOption;
		Button btnShowAll;
		Button btnSearch;
		Grid grdContaints;
		Frame frmReportHeader;
		Image imgHeader;
		StackLayout slChkSelectAll;
		Image imgChkAll;
		Image btnDelete;
		ListView flvSearchReports;
		StackLayout slNoRecords;
		Label lblNoRecords;
		/// <summary>
		/// Added to grdBody after the scroll view, so it draws on top of it in the same cell.
		/// </summary>
		WebView loading;
		/// <summary>
		/// Builds the page layout.
		/// </summary>
		void InitializeComponent()
		{
			BackgroundColor = Color.White;

			lblTitle = new Label
			{
				Margin = new Thickness(0),
				FontAttributes = FontAttributes.None,
				FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				Text = "Search Reports",
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = OnPlatformValue(Color.White, Color.White, Color.Black),
				FontFamily = GetFontFamily("HelveticaBold")
			};
			Grid grdTitleView = new Grid
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			grdTitleView.Children.Add(lblTitle);
			NavigationPage.SetTitleView(this, grdTitleView);

			StackLayout slMain = new StackLayout
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				VerticalOptions = LayoutOptions.StartAndExpand
			};

			grdNavigationBar = new Grid
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsVisible = false,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			grdNavigationBar.RowDefinitions.Add(new RowDefinition { Height = 60 });
			grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
			grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			Image imgToolbar = new Image
			{
				Aspect = Aspect.AspectFill,
				Source = "icon_Toolbar.png"
			};
			Grid.SetColumnSpan(imgToolbar, 2);
			grdNavigationBar.Children.Add(imgToolbar);

			StackLayout slMenu = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			TapGestureRecognizer tapMenu = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			tapMenu.Tapped += btnMenu_Clicked;
			slMenu.GestureRecognizers.Add(tapMenu);
			slMenu.Children.Add(new Image
			{
				HeightRequest = 18,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Source = "iconBackArrow.png",
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 18
			});
			grdNavigationBar.Children.Add(slMenu);

			lblTitlebarText = new Label
			{
				Margin = new Thickness(0),
				FontAttributes = FontAttributes.None,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = "Search Reports",
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = OnPlatformValue(Color.White, Color.White, Color.White),
				FontFamily = GetFontFamily("HelveticaBold")
			};
			Grid.SetColumnSpan(lblTitlebarText, 2);
			grdNavigationBar.Children.Add(lblTitlebarText);
			slMain.Children.Add(grdNavigationBar);

			Grid grdBody = new Grid
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			ScrollView svBody = new ScrollView
			{
				Padding = new Thickness(0, 0, 0, 10),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			StackLayout slBody = new StackLayout
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			StackLayout slFilters = new StackLayout
			{
				Margin = new Thickness(10),
				Padding = new Thickness(0),
				HeightRequest = 230,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 10,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			Grid grdFilters = new Grid
			{
				Margin = new Thickness(10),
				Padding = new Thickness(0),
				ColumnSpacing = 5,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 10,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			grdFilters.RowDefinitions.Add(new RowDefinition { Height = 45 });
			grdFilters.RowDefinitions.Add(new RowDefinition { Height = 45 });
			grdFilters.RowDefinitions.Add(new RowDefinition { Height = 45 });
			grdFilters.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			// Database selection
			Grid grdDatabase = new Grid
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			grdDatabase.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
			grdDatabase.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grdDatabase.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
			TapGestureRecognizer tapDatabase = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			tapDatabase.Tapped += btnDatabase_Clicked;
			grdDatabase.GestureRecognizers.Add(tapDatabase);
			grdDatabase.Children.Add(new Image
			{
				Margin = new Thickness(5, 0, 0, 0),
				HeightRequest = 20,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Source = "icon_Database.png",
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 20
			}, 0, 0);
			lblDatabase = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				TextColor = Color.FromHex("#004A97"),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				FontFamily = GetFontFamily("HelveticaRegular")
			};
			grdDatabase.Children.Add(lblDatabase, 1, 0);
			drpDatabase = new ExtPicker
			{
				Title = "Select Database",
				FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Picker)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsVisible = false,
				TextColor = Color.FromHex("#004A97"),
				VerticalOptions = LayoutOptions.FillAndExpand,
				FontFamily = GetFontFamily("HelveticaRegular")
			};
			drpDatabase.SelectedIndexChanged += drpDatabase_SelectedIndexChanged;
			grdDatabase.Children.Add(drpDatabase);
			grdDatabase.Children.Add(new Image
			{
				Margin = new Thickness(0, 0, 10, 0),
				HeightRequest = 20,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Source = "icondropdown.png",
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 20,
				IsVisible = OnPlatformValue(true, true, true)
			}, 2, 0);
			frmDabaseOption = new Frame
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				BackgroundColor = Color.FromHex("#004A97"),
				CornerRadius = 5,
				HasShadow = false,
				Content = new Frame
				{
					Margin = new Thickness(1),
					Padding = new Thickness(0),
					BackgroundColor = Color.White,
					CornerRadius = 5,
					HasShadow = false,
					Content = grdDatabase
				}
			};
			grdFilters.Children.Add(frmDabaseOption, 0, 0);

			// Search text
			Grid grdSearchText = new Grid
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			grdSearchText.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
			grdSearchText.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grdSearchText.Children.Add(new Image
			{
				Margin = new Thickness(5, 0, 0, 0),
				HeightRequest = 20,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Source = "icon_search_Blue.png",
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 20
			}, 0, 0);
			txtSearch = new Entry
			{
				FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Entry)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Keyboard = Keyboard.Text,
				Placeholder = "Search",
				PlaceholderColor = Color.FromHex("#004A97"),
				ReturnType = ReturnType.Done,
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.Center,
				FontFamily = GetFontFamily("HelveticaRegular")
			};
			txtSearch.Completed += txtSearch_Completed;
			grdSearchText.Children.Add(txtSearch, 1, 0);
			frmSearch = new Frame
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				BackgroundColor = Color.FromHex("#004A97"),
				CornerRadius = 5,
				HasShadow = false,
				Content = new Frame
				{
					Margin = new Thickness(1),
					Padding = new Thickness(0),
					BackgroundColor = Color.White,
					CornerRadius = 5,
					HasShadow = false,
					Content = grdSearchText
				}
			};
			grdFilters.Children.Add(frmSearch, 0, 1);

			// Search option
			Grid grdOption = new Grid
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			grdOption.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
			grdOption.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grdOption.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
			TapGestureRecognizer tapOption = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			tapOption.Tapped += btnOption_Clicked;
			grdOption.GestureRecognizers.Add(tapOption);
			grdOption.Children.Add(new Image
			{
				Margin = new Thickness(5, 0, 0, 0),
				HeightRequest = 20,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Source = "Icon_Setting_Blue.png",
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 20
			}, 0, 0);
			lblOption = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				TextColor = Color.FromHex("#004A97"),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				FontFamily = GetFontFamily("HelveticaRegular")
			};
			grdOption.Children.Add(lblOption, 1, 0);
			drpOption = new ExtPicker
			{
				Title = "Select Option",
				FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Picker)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsVisible = false,
				TextColor = Color.FromHex("#004A97"),
				VerticalOptions = LayoutOptions.FillAndExpand,
				FontFamily = GetFontFamily("HelveticaRegular")
			};
			drpOption.SelectedIndexChanged += drpOption_SelectedIndexChanged;
			grdOption.Children.Add(drpOption, 1, 0);
			grdOption.Children.Add(new Image
			{
				Margin = new Thickness(0, 0, 10, 0),
				HeightRequest = 20,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Source = "icondropdown.png",
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 20,
				IsVisible = OnPlatformValue(true, true, true)
			}, 2, 0);
			frmOption = new Frame
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				BackgroundColor = Color.FromHex("#004A97"),
				CornerRadius = 5,
				HasShadow = false,
				Content = new Frame
				{
					Margin = new Thickness(1),
					Padding = new Thickness(0),
					BackgroundColor = Color.White,
					CornerRadius = 5,
					HasShadow = false,
					Content = grdOption
				}
			};
			grdFilters.Children.Add(frmOption, 0, 2);

			// Buttons
			Grid grdButtons = new Grid
			{
				Margin = new Thickness(0, 10, 0, 0),
				Padding = new Thickness(0),
				ColumnSpacing = 10,
				HeightRequest = 45,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			grdButtons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grdButtons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			btnShowAll = new Button
			{
				AutomationId = "btnShowAllInput",
				BackgroundColor = Color.FromHex("#0274BE"),
				CornerRadius = 20,
				FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Button)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "Show All",
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.FillAndExpand,
				FontFamily = GetFontFamily("HelveticaRegular")
			};
			btnShowAll.Clicked += btnShowAll_Clicked;
			grdButtons.Children.Add(btnShowAll, 0, 0);
			btnSearch = new Button
			{
				BackgroundColor = Color.FromHex("#004A97"),
				CornerRadius = 20,
				FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Button)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "Search",
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.FillAndExpand,
				FontFamily = GetFontFamily("HelveticaRegular")
			};
			btnSearch.Clicked += btnSearch_Clicked;
			grdButtons.Children.Add(btnSearch, 1, 0);
			grdFilters.Children.Add(grdButtons, 0, 3);

			slFilters.Children.Add(grdFilters);
			slBody.Children.Add(slFilters);

			// Results
			grdContaints = new Grid
			{
				Margin = new Thickness(10),
				Padding = new Thickness(0),
				ColumnSpacing = 0,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsVisible = false,
				RowSpacing = 10,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			grdContaints.RowDefinitions.Add(new RowDefinition { Height = 50 });
			grdContaints.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grdContaints.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			imgHeader = new Image { Source = "iconSearchHeader.png" };
			Grid.SetRowSpan(imgHeader, 2);
			frmReportHeader = new Frame
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				BackgroundColor = Color.White,
				CornerRadius = 5,
				HasShadow = false,
				Content = new Frame
				{
					Margin = new Thickness(1),
					Padding = new Thickness(0),
					BackgroundColor = Color.White,
					CornerRadius = 5,
					HasShadow = false,
					Content = imgHeader
				}
			};
			Grid.SetRowSpan(frmReportHeader, 2);
			grdContaints.Children.Add(frmReportHeader);

			Label lblSearchResult = new Label
			{
				Margin = new Thickness(10, 0, 0, 0),
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				Text = "Search Result",
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontFamily = GetFontFamily("HelveticaRegular")
			};
			grdContaints.Children.Add(lblSearchResult, 0, 0);

			slChkSelectAll = new StackLayout
			{
				Margin = new Thickness(15, 0, 10, 0),
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 10,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			StackLayout slSelectAll = new StackLayout
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				IsVisible = true,
				Orientation = StackOrientation.Horizontal,
				Spacing = 10
			};
			TapGestureRecognizer tapSelectAll = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			tapSelectAll.Tapped += img_selectAll_Clicked;
			slSelectAll.GestureRecognizers.Add(tapSelectAll);
			imgChkAll = new Image
			{
				HeightRequest = 24,
				HorizontalOptions = LayoutOptions.Start,
				Source = "icon_UnChecked_White.png",
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 24
			};
			slSelectAll.Children.Add(imgChkAll);
			slSelectAll.Children.Add(new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Text = "Select All",
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontFamily = GetFontFamily("HelveticaRegular")
			});
			slChkSelectAll.Children.Add(slSelectAll);
			btnDelete = new Image
			{
				Margin = new Thickness(0),
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				IsVisible = false,
				Source = "iconDelete.png",
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 120
			};
			TapGestureRecognizer tapDelete = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			tapDelete.Tapped += btnDelete_Clicked;
			btnDelete.GestureRecognizers.Add(tapDelete);
			slChkSelectAll.Children.Add(btnDelete);
			grdContaints.Children.Add(slChkSelectAll, 0, 1);

			flvSearchReports = new ListView
			{
				Margin = new Thickness(0),
				HasUnevenRows = true,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SeparatorVisibility = SeparatorVisibility.None,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			flvSearchReports.ItemTapped += flvSearchReports_FlowItemTapped;
			flvSearchReports.ItemTemplate = new DataTemplate(new SearchReportItemTemplate { root = this }.LoadDataTemplate);
			grdContaints.Children.Add(flvSearchReports, 0, 2);
			slBody.Children.Add(grdContaints);

			// No records
			slNoRecords = new StackLayout
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				IsVisible = false,
				Spacing = 0,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			slNoRecords.Children.Add(new Image
			{
				HeightRequest = 90,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsVisible = false,
				Scale = 0.8,
				Source = "icon_NoRecords.png",
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 90
			});
			lblNoRecords = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = "No result found.",
				TextColor = Color.LightGray,
				VerticalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontFamily = GetFontFamily("HelveticaRegular")
			};
			slNoRecords.Children.Add(lblNoRecords);
			slBody.Children.Add(slNoRecords);

			svBody.Content = slBody;
			grdBody.Children.Add(svBody);

			loading = new WebView
			{
				Margin = new Thickness(0),
				BackgroundColor = Color.FromHex("#0274BE"),
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				IsEnabled = false,
				IsVisible = false,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 50
			};
			grdBody.Children.Add(loading);

			slMain.Children.Add(grdBody);
			Content = slMain;
		}

		/// <summary>
		/// Returns the value for the current platform.
		/// </summary>
		static T OnPlatformValue<T>(T android, T iOS, T uwp)
		{
			// Any other platform gets default(T), such as null for a font family or false for a
			// bool.
			switch (Device.RuntimePlatform)
			{
				case Device.Android:
					return android;
				case Device.iOS:
					return iOS;
				case Device.UWP:
					return uwp;
				default:
					return default(T);
			}
		}

		/// <summary>
		/// Returns the font family for the current platform.
		/// </summary>
		/// <param name="androidFont">The font used on Android.</param>
		static string GetFontFamily(string androidFont)
		{
			// Only Android uses the given name; iOS and UWP get one fixed face, so bold and
			// regular requests look the same there.
			return OnPlatformValue(androidFont, "HelveticaNeue MediumCond", "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond");
		}

	}
}
