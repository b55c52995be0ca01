/*
 * Shows a read-only review of one inventory's inspection answers, built in code at runtime. The
 * constructor stores the inventory id and template type. Each time the page appears it switches to
 * landscape and queues GetCategoryByReportId on the main thread. That method reads item headers
 * through SectionItemService and hands them to one of several layout builders, chosen from the
 * type string and the header's template number. BindDataInspInventory fills slInspView with one
 * framed block per category: a name banner and a bordered grid of item names against field-name
 * columns, each cell marked with a check or uncheck icon. Failures are logged and shown to the
 * user rather than thrown.
 */
#pragma warning disable
namespace TheInventoryManager.Views.NewReport.MenuOptions {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Dynamic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Runtime.CompilerServices;
	using System.Windows.Input;
	using System.Xml.Serialization;
	using Dropbox.Api.Files;
	using DLToolkit.Forms.Controls;
	using HtmlAgilityPack;
	using Plugin.Media;
	using Plugin.Media.Abstractions;
	using Plugin.Permissions;
	using Plugin.Permissions.Abstractions;
	using Plugin.Settings;
	using Rg.Plugins.Popup.Pages;
	using Rg.Plugins.Popup.Services;
	using Rg.Plugins.Popup.Extensions;
	using SkiaSharp;
	using SkiaSharp.Views.Forms;
	using SQLite;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using Xamarin.Forms.Internals;
	using Xamarin.Essentials;
	using Xamarin.Forms.PlatformConfiguration;
	using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
	using TheInventoryManager;
	using TheInventoryManager.DependencyServices;
	using TheInventoryManager.Domain;
	using TheInventoryManager.Domain.Local;
	using TheInventoryManager.Services;
	using TheInventoryManager.Utility;
	using TheInventoryManager.Views;
	using TheInventoryManager.Views.NewReport;
	using TheInventoryManager.Views.NewReport.MenuOptions;
	
	
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\NewReport\\MenuOptions\\InspectionReviewPage.xaml")]
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class InspectionReviewPage : global::Xamarin.Forms.ContentPage, IDisposable {
		
		/// <summary>
		/// Key for every service query on this page; the constructor sets it and OnAppearing passes
		/// it to GetCategoryByReportId.
		/// </summary>
		int inventoryId;
		
		/// <summary>
		/// Compared exactly and case-sensitively with "Template" to choose between the template
		/// layouts and BindDataInventory.
		/// </summary>
		string tempType;
		
		string reportLayout;
		
		/// <summary>
		/// One service instance per page, used for every header and item query made while building
		/// the review.
		/// </summary>
		TheInventoryManager.Services.SectionItemService sectionItemService = new TheInventoryManager.Services.SectionItemService();

		/// <summary>
		/// Font families picked once per page. iOS gets the same name for all three, Android splits
		/// regular and bold, and any other platform gets an asset path followed by a family name
		/// after '#'.
		/// </summary>
		string fontMedium = Xamarin.Forms.Device.RuntimePlatform == Device.iOS ? "HelveticaNeue MediumCond" : Xamarin.Forms.Device.RuntimePlatform == Device.Android ? "HelveticaRegular" : "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";
		string fontRegular = Xamarin.Forms.Device.RuntimePlatform == Device.iOS ? "HelveticaNeue MediumCond" : Xamarin.Forms.Device.RuntimePlatform == Device.Android ? "HelveticaRegular" : "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";
		string fontBold = Xamarin.Forms.Device.RuntimePlatform == Device.iOS ? "HelveticaNeue MediumCond" : Xamarin.Forms.Device.RuntimePlatform == Device.Android ? "HelveticaBold" : "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";

		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label lblTitle;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Grid grdNavigationBar;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label lblTitlebarText;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.StackLayout slInspView;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label lblNoRecords;

		public InspectionReviewPage(int inventoryId, string tempType, string reportLayout) {
			this.InitializeComponent();

			// Lets page content extend into the iOS safe-area insets; this setting has no effect
			// on other platforms.
			On<iOS>().SetUseSafeArea(false);

		    // On Windows targets the system navigation bar and back button are hidden and the
		    // page's own navigation grid is shown in their place.
		    if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone) {
		        Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
		        Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
		        grdNavigationBar.IsVisible = true;
		    }
		    // Because AnnimationIn is async void, this call runs only up to its first await and
		    // returns before the fields below are assigned; the animation does not read them.
		    AnnimationIn();

			this.inventoryId = inventoryId;
			this.tempType = tempType;
			this.reportLayout = reportLayout;
		}

		protected override void OnAppearing() {
			base.OnAppearing();

			lblTitle.Text = "Inspection Review";

			// Phones and tablets are forced to landscape through the platform service, while other
			// platforms get a message asking them to allow both orientations. OnDisappearing
			// undoes this.
			if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS) {
				DependencyService.Get<IOrientationService>().Landscape();
			} else {
				MessagingCenter.Send(this, "allowLandScapePortrait");
			}

			// Queued on the main thread so the view tree is built after OnAppearing returns. It
			// runs again on every appearance, so each return to this page rebuilds the review.
			Device.BeginInvokeOnMainThread(() => {
				GetCategoryByReportId(inventoryId);
			});
		}

		protected override void OnDisappearing() {
			base.OnDisappearing();

			// Runs a blocking full collection every time the page disappears, including when
			// another page is pushed on top of it.
			GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

			// Restores orientation to match OnAppearing: Android goes back to unspecified, iOS to
			// portrait, and other platforms receive the "preventLandScape" message.
			if (Device.OS == TargetPlatform.Android) {
				DependencyService.Get<IOrientationService>().Unspecified();
			} else if (Device.OS == TargetPlatform.iOS) {
				DependencyService.Get<IOrientationService>().Portrait();
			} else {
				MessagingCenter.Send(this, "preventLandScape");
			}
		}

		public async void AnnimationIn() {
			try {
				// A zero-length move places the title 500 units to the right at once; the next
				// call slides it back to its place over 250 ms. Errors are shown here because an
				// async void method has no caller that could observe them.
				await lblTitle.TranslateTo(500, 0, 0, Easing.Linear);
				await lblTitle.TranslateTo(0, 0, 250, Easing.Linear);

			} catch (Exception ex) {
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		public void GetCategoryByReportId(int inventoryId) {
			try {
				// Two queries on the same id: the list decides between the empty state and a
				// layout and is passed on to the builder, while the single header supplies
				// TemplateTypeNumber. If that single header is null on the template path, the
				// resulting exception is caught below.
				var inspectionItemHeaders = sectionItemService.GetAllInspItemsHeader(inventoryId);
				var inspectionItemHeader = sectionItemService.GetInspItemsHeaderByReportId(inventoryId);

				if (inspectionItemHeaders.Count() > 0) {
					// Any other tempType value, including null, falls through to BindDataInventory
					// whatever the template number is.
					if (tempType == "Template") {

						// Number mapping: 2 goes to layout 1, both 3 and 6 go to layout 2, 4 to
						// layout 3, 5 to BindDataInspection and 7 to layout 6. Any other number,
						// for example 0, 1 or 8, uses BindDataInspInventory.
						if (inspectionItemHeader.TemplateTypeNumber == 2) {
							BindReportLayout1(inspectionItemHeaders);

						} else if (inspectionItemHeader.TemplateTypeNumber == 3) {
							BindReportLayout2(inspectionItemHeaders);

						} else if (inspectionItemHeader.TemplateTypeNumber == 4) {
							BindReportLayout3(inspectionItemHeaders);

						} else if (inspectionItemHeader.TemplateTypeNumber == 5) {
							BindDataInspection(inspectionItemHeaders);

						} else if (inspectionItemHeader.TemplateTypeNumber == 6) {
							BindReportLayout2(inspectionItemHeaders);

						} else if (inspectionItemHeader.TemplateTypeNumber == 7) {
							BindReportLayout6(inspectionItemHeaders);

						} else {
							BindDataInspInventory(inspectionItemHeaders);
						}
					} else {
						BindDataInventory(inspectionItemHeaders);
					}
				} else {
					// On this path slInspView is not cleared, so views from an earlier appearance
					// stay in place under the label.
					lblNoRecords.IsVisible = true;
				}
			} catch (Exception ex) {
				// The full exception text is written to the log with a leading newline and an
				// error tag; only the short message is shown to the user.
				FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Builds one block per category header: an outer frame whose 1-unit inner margin shows as
		/// a border, a stack holding a banner, and a table grid.
		/// </summary>
		public void BindDataInspInventory(List<InspectionItemHeader> inspectionItemHeaders) {
			try {
				// Cleared first because OnAppearing calls this again on every appearance; without
				// the clear the blocks would pile up.
				slInspView.Children.Clear();

                foreach (var cat in inspectionItemHeaders) {

                    var frame = new Frame {
                        Margin = new Thickness(0, 10, 0, 0),
                        Padding = 0,
                        HasShadow = false,
                        CornerRadius = 0,
                        BackgroundColor = Device.OS != TargetPlatform.Windows ? Color.FromHex("#e8e5ea") : Color.Transparent
                    };

                    var frame0 = new Frame {
                        Margin = new Thickness(1),
                        CornerRadius = 0,
                        HasShadow = false,
                        Padding = 0
                    };

                    var stackLayout = new StackLayout {
                        Spacing = 10, Padding = new Thickness(0, 0, 0, 10)
                    };

                    // The image and the label share cell (0,0); the label is added second and so
                    // is drawn on top of the image as the banner text.
                    var categoryGrid = new Grid {
                        HeightRequest = 40,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };

                    var header = new Image {
                        Aspect = Aspect.Fill,
                        Source = "Icon_Header.png"
                    };

                    var header0 = new Label {
                        FontFamily = fontMedium,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = cat.InspectionCategoryName,
                        FontSize = 16,
                        LineBreakMode = LineBreakMode.WordWrap,
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };

                    categoryGrid.Children.Add(header);
                    categoryGrid.Children.Add(header0);
                    
                    stackLayout.Children.Add(categoryGrid);
					
					int row = 0;
                    int col = 0;
					
					#region Grid
                    #region Headers
                    var gridTable = new Grid {
                        Margin = new Thickness(0), Padding = 10,
                        RowSpacing = 0, ColumnSpacing = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    };

                    // The headers returned for this category name give the grid its rows. When
                    // none come back, only the banner is shown and no table is added.
                    var itemHeader = sectionItemService.GetInspHeaderBycategoryName(inventoryId, cat.InspectionCategoryName);

                    if (itemHeader.Count() > 0) {

                        // One auto-height row is defined per item header. The title row and each
                        // item that has answers then take rows in turn, starting at row 0.
                        for (var i = 0; i < itemHeader.Count(); i++) {
                            gridTable.RowDefinitions.Add(new RowDefinition
                            {
                                Height = GridLength.Auto
                            });
                        }

                        // Column 0 stretches to hold item names. The four 100-unit columns that
                        // follow are meant for the answer titles.
                        gridTable.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = GridLength.Star
                        });
                        
                        gridTable.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(100)
                        });

                        gridTable.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(100)
                        });
                        gridTable.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(100)
                        });
                        gridTable.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(100)
                        });

                        var label = new Label {
                            FontFamily = fontBold,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            Text = "Item Name",
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 14,
                            Margin = new Thickness(5, 0, 0, 0),
                            LineBreakMode = LineBreakMode.WordWrap,
                            TextColor = Color.Black,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };
                        gridTable.Children.Add(label, col, row);

                        // The left and right cell edges are 1-unit boxes aligned to the start and
                        // end of the same cell that holds the label, so they overlap it instead of
                        // taking their own columns.
                        var vDivider_0 = new BoxView
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Color = Color.Black,
                            Margin = 0,
                            WidthRequest = 1
                        };
                        gridTable.Children.Add(vDivider_0, col, row);

                        var vDivider_2 = new BoxView
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            Color = Color.Black,
                            Margin = 0,
                            WidthRequest = 1
                        };
                        gridTable.Children.Add(vDivider_2, col, row);

                        col++;

                        // Answers from all items in the category are pooled so that the column
                        // titles cover every field name used by any item.
                        var itemHeaders = new List<InspectionItem>();

                        foreach (var items in itemHeader) {

                            var inspItems = sectionItemService.GetInspItemByItemId(inventoryId, items.ItemID);

                            if (inspItems.Count() > 0) {
                                foreach (var item in inspItems) {
                                    itemHeaders.Add(item);
                                }
                            }
                        }

                        // GroupBy keeps keys in order of first appearance. For example, if item A
                        // has fields "Condition" and "Clean" and item B has "Clean" and "Odour",
                        // the titles come out as Condition, Clean, Odour in columns 1 to 3.
                        var groupHeaders = itemHeaders.GroupBy(x => x.FieldName).ToList();

                        if (groupHeaders.Count() > 0) {
                            foreach (var headerItems in groupHeaders) {
                                var label1 = new Label {
                                    FontFamily = fontBold,
                                    FontAttributes = FontAttributes.Bold,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    Text = headerItems.Key.Trim(),
                                    LineBreakMode = LineBreakMode.WordWrap,
                                    FontSize = 14,
                                    Margin = new Thickness(5, 0, 0, 0),
                                    TextColor = Color.Black,
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand
                                };

                                var vDivider_1 = new BoxView
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                    Color = Color.Black,
                                    Margin = 0,
                                    WidthRequest = 1
                                };

                                if (headerItems.Key == "Comments") {
                                    gridTable.Children.Add(label1, col, row); gridTable.Children.Add(vDivider_1, col, row);
                                } else {
                                    gridTable.Children.Add(label1, col, row); gridTable.Children.Add(vDivider_1, col, row);
                                }

                                col++;
                            }
                        }

                        // Top and bottom rules of the title row. Each is placed in column 0 and
                        // spans five columns, the star column plus the four fixed ones.
                        var hDivider = new BoxView
                        {
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Color = Color.Black,
                            Margin = 0,
                            HeightRequest = 1
                        };
                        gridTable.Children.Add(hDivider, 0, row);
                        Grid.SetColumnSpan(hDivider, 5);

                        var hDivider1 = new BoxView
                        {
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Color = Color.Black,
                            Margin = 0,
                            HeightRequest = 1
                        };
                        gridTable.Children.Add(hDivider1, 0, row);
                        Grid.SetColumnSpan(hDivider1, 5);

                        // Moves on to the first data row; the title row always takes row 0.
                        row++;
                        col++;

                        #endregion

                        foreach (var item in itemHeader) {
                            // Items with no returned answers get no row at all, so the row count
                            // follows only the answered items.
                            var inspItems = sectionItemService.GetInspItemsByItemId(inventoryId, item.ItemID);

                            if (inspItems.Count() > 0) {
                                // Each data row starts at column 0 for the item name, with a left
                                // rule, the label and a right rule all sharing that cell.
                                col = 0;

                                var label0 = new Label {
                                    FontFamily = fontMedium,
                                    HorizontalTextAlignment = TextAlignment.Start,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    Text = item.ItemName.Trim(),
                                    LineBreakMode = LineBreakMode.WordWrap,
                                    FontSize = 14,
                                    Margin = new Thickness(5, 0, 0, 0),                                  
                                    TextColor = Color.Black,
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand
                                };

                                var vDivider_4 = new BoxView
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.StartAndExpand,
                                    Color = Color.Black,
                                    Margin = 0,
                                    WidthRequest = 1
                                };
                                gridTable.Children.Add(vDivider_4, col, row);

                                var vDivider_5 = new BoxView
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                    Color = Color.Black,
                                    Margin = 0,
                                    WidthRequest = 1
                                };

                                gridTable.Children.Add(label0, col, row);
                                gridTable.Children.Add(vDivider_5, col, row);
                                col++;

 
                                if (inspItems.Count() > 0) {
                                    // Answers start from column 1, after the item-name column. The
                                    // column for each answer is then taken from HeaderColumn's
                                    // result, given the titles, the field name and the running
                                    // column.
                                    col = 1;

                                    foreach (var hItem in inspItems) {
                                        col = HeaderColumn(groupHeaders, hItem.FieldName, col);

                                        // The trimmed answer is compared exactly and
                                        // case-sensitively. For example, " Good " gets the check
                                        // icon, while "good" or "Yes" gets the uncheck icon. A
                                        // null FieldAnswer throws here; the catch below then stops
                                        // the build, and blocks already added stay on screen.
                                        if (hItem.FieldAnswer.Trim() == "Excellent" || hItem.FieldAnswer.Trim() == "Good" || hItem.FieldAnswer.Trim() == "Fair" || hItem.FieldAnswer.Trim() == "Poor") {

                                            var check = new Image {
                                                HeightRequest = 24,
                                                WidthRequest = 24,
                                                Opacity = .5,
                                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                                Source = "icon_CheckAns.png",
                                                IsVisible = (hItem.FieldAnswer == "") ? false : true,
                                            };

                                            var vDivider_3 = new BoxView
                                            {
                                                VerticalOptions = LayoutOptions.FillAndExpand,
                                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                                Color = Color.Black,
                                                Margin = 0,
                                                WidthRequest = 1
                                            };
                                                           
                                            gridTable.Children.Add(check, col, row);
                                            gridTable.Children.Add(vDivider_3, col, row);

                                        } else {

                                            // Every answer outside the four words, including free
                                            // text, is drawn as a half-opaque uncheck icon, so its
                                            // text does not appear in this table.
                                            var uncheck = new Image {
                                                HeightRequest = 24,
                                                WidthRequest = 24,
                                                Opacity = .5,
                                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                                Source = "icon_UnCheckAns.png",
                                                IsVisible = (hItem.FieldAnswer == "") ? false : true,
                                            };

                                            var vDivider_3 = new BoxView
                                            {
                                                VerticalOptions = LayoutOptions.FillAndExpand,
                                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                                Color = Color.Black,
                                                Margin = 0,
                                                WidthRequest = 1
                                            };

                                            if (hItem.FieldName == "Comments") {
                                                gridTable.Children.Add(uncheck, col, row); gridTable.Children.Add(vDivider_3, col, row);
                                            } else {
                                                gridTable.Children.Add(uncheck, col, row); gridTable.Children.Add(vDivider_3, col, row);
                                            }
                                        }
                                        // An answer with no matching title takes the next column.
                                        // With more than four titles, col runs past the four defined
                                        // answer columns.
                                        col++;
                                    }
                                }

                                // Bottom rule under each item row, spanning the same five columns
                                // as the title rules so that the rows read as a ruled table.
                                var hDivider2 = new BoxView
                                {
                                    VerticalOptions = LayoutOptions.EndAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Color = Color.Black,
                                    Margin = 0,
                                    HeightRequest = 1
                                };
                                gridTable.Children.Add(hDivider2, 0, row);
                                Grid.SetColumnSpan(hDivider2, 5);

                                // Advanced only for items that produced a row, which keeps the
                                // answered items packed together with no blank rows between them.
                                row++;
                            }
                        }
                        stackLayout.Children.Add(gridTable);
                    }
                    #endregion

					// The nesting is finished before the block is added to slInspView: stack
					// inside inner frame, inner frame inside outer frame.
					frame0.Content = stackLayout;
                    frame.Content = frame0;
                    slInspView.Children.Add(frame);
                }
			} catch (Exception ex) {
				// An exception part-way through leaves the blocks already added in slInspView and
				// skips the remaining categories.
				FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
	}
}
