	[XamlCompilation(XamlCompilationOptions.Compile)]

		/// <summary>
		/// constructor for class SearchReportPage
		/// </summary>
		public SearchReportPage()
        {
            InitializeComponent();
			AppSettings.LoginUserDetails = CrossSettings.Current.GetValueOrDefault("UserDetails");
			AppSettings.selectedDatabase = CrossSettings.Current.GetValueOrDefault("selectedDatabase");
			AppSettings.TwainPdfApikey = CrossSettings.Current.GetValueOrDefault("TwainPdfApikey");
			AppSettings.developerId = CrossSettings.Current.GetValueOrDefault("developerId");
			AppSettings.indirectTestGlobal = CrossSettings.Current.GetValueOrDefault("indirectTest");
			AppSettings.FleetYear = CrossSettings.Current.GetValueOrDefault("FleetYear");
			AppSettings.LocationName = CrossSettings.Current.GetValueOrDefault("LocationName");
			AppSettings.TempPdfFilepath = CrossSettings.Current.GetValueOrDefault("TempPDFFolder");
			// Selection mode starts off, so a tap on a row opens the report.
			isVisibleChkMark = false;
			string DBName = AppSettings.selectedDatabase;
			List<string> arrDatabases = AppSettings.LoginUserDetails.arrDatabaseName;
			drpDatabase.ItemsSource = arrDatabases;
			// IndexOf returns -1 when the saved database name is not in the user's list. A
			// SelectedIndex of -1 leaves the picker empty, and drpDatabase_SelectedIndexChanged
			// ignores -1, so no database switch runs for it.
			int index = drpDatabase.ItemsSource.IndexOf(DBName);
			// Setting SelectedIndex raises SelectedIndexChanged when the value changes, so a valid
			// saved index starts DropDatabaseChange from inside the constructor.
			drpDatabase.SelectedIndex = index;
			btnDelete.IsVisible = false;
			databaseAction();
			// Search stays disabled and grey until the search text changes.
			btnSearch.IsEnabled = false;
            btnSearch.BackgroundColor=Color.Gray;
		}

		List<SearchReportList> arrSearchReportList;

		/// <summary>
		/// Called when [to new search report].
		/// </summary>
		void OnToNewSearchReport()
        {

            // The popup shows the result count. With more than one result it offers the plain
            // search button; otherwise it offers the advanced search button.
            var popup = new SearchResultPopUp();
            popup.lblSearchReport.Text = arrSearchReportList.Count + AppResources.SearchResult;
			if (arrSearchReportList.Count > 1)
			{
				popup.btnGoSearch.IsVisible = true;
				popup.btnAdvanceSearch.IsVisible = false;
			}
			else
			{
				popup.btnGoSearch.IsVisible = false;
				popup.btnAdvanceSearch.IsVisible = true;
			}
			
			// Drop any handler left from an earlier popup before subscribing, so one popup action
			// runs the callback only once.
			MessagingCenter.Unsubscribe<Object[]>(this, "actionOnLastPopup");
			MessagingCenter.Subscribe<Object[]>(this, "actionOnLastPopup",(Object[] temp) =>
			{
				if (Convert.ToString(temp[0]) == "btnGoAdvSearch")
				{
					// The full current result list is broadcast to subscribers of "searchresult"
					// before the stack pops to root.
					MessagingCenter.Send(arrSearchReportList, "searchresult");
					Device.BeginInvokeOnMainThread(() =>
					{
						Navigation.PopToRootAsync();
					});
				}
				else 
				{
					// temp[1] is an index into arrSearchReportList. It is used below to select
					// that row once the popup is closed.
					int indexSelected = Convert.ToInt32(temp[1]);

					MessagingCenter.Send(arrSearchReportList, "reloadlist");
					// Unsubscribe in this branch so the next popup starts without this handler.
					MessagingCenter.Unsubscribe<Object[]>(this, "actionOnLastPopup");
					Navigation.PopAsync();

					// Guard against an empty list. The index from the popup only means something
					// while rows exist.
					if (arrSearchReportList.Count > 0)
						flvSearchReports.SelectedItem = arrSearchReportList[indexSelected];
				}
			});
			Navigation.PushPopupAsync(popup);
		}

		/// <summary>
		/// Called when [page appearing].
		/// </summary>
		protected async override void OnAppearing()
        {
            base.OnAppearing();
			// Kept when coming back, so it still matches the shown rows; empty until the first
			// load. The real contents come from databaseAction or from a "reloadlist" message.
			arrSearchReportList = arrSearchReportList ?? new List<SearchReportList>();
			// reloadList is set after an undelete and cleared in LoadReportList, so the local
			// reload happens only when something changed.
			if (AppSettings.reloadList == true)
			{
				AppSettings.ChkReLogin = true;
				databaseAction();
			}
			// A "reloadlist" message carries a report list that replaces the shown results through
			// FillData.
			MessagingCenter.Subscribe<List<SearchReportList>>(this, "reloadlist", (List<SearchReportList> SearchReportList) =>
			{
				FillData(SearchReportList);
			});
		}

		/// <summary>
		/// Database Action
		/// </summary>
		public async void databaseAction()
		{
			flvSearchReports.IsVisible = false;
			TypedTask UploadFileTask = LoadReportList();
			await UploadFileTask.ExecuteTask();
		}

		/// <summary>
		/// To fill data
		/// </summary>
		/// <param name="objSearchReportList">The object search report list.</param>
		void FillData(List<SearchReportList> objSearchReportList)
        {
            try
            {
                string SearchText = AppSettings.SearchText;
                string filterKey = drpOption.SelectedIndex > -1 ? arrSearchBy[drpOption.SelectedIndex] : "";

                string bindingContextProperty = "";
                switch (filterKey)
				{
					case "InspectionDate":
						bindingContextProperty = "InspectionDate";
						break;
					case "FleetNo":
						bindingContextProperty = "FleetNo";
						break;
					case "AppView1Reg":
						bindingContextProperty = "AppView1Reg";
						break;
					case "Year":
						bindingContextProperty = "Year";
						break;
					case "AppView1Mileage":
						bindingContextProperty = "AppView1Mileage";
						break;
					case "ThirdAPPGTxt":
						bindingContextProperty = "ThirdAPPGTxt";
						break;
					default:
						bindingContextProperty = "";
						break;
				}
				foreach (SearchReportList obj in objSearchReportList)
				{
					// A report counts as checked when any of its uploaded files is marked
					// selected. Reports without files are never checked here.
					bool check = obj.Files != null ? obj.Files.Any(l => l.isSelected == true) : false;
					if (check)
					{
						obj.IsChecked = true;
						// The search box takes the name of the last file of a checked report.
						// Later reports in the loop overwrite earlier ones.
						txtSearch.Text = obj.Files.LastOrDefault().FileName;
					}
					else
					{
						obj.IsChecked = false;
					}
				}
				// A single report is kept as is, with no filtering, and shown from a list of its
				// own, so clearing the results later leaves the cached reports whole.
				if (objSearchReportList.Count == 1)
				{
					arrSearchReportList = objSearchReportList.ToList();
					slNoRecords.IsVisible = false;
					flvSearchReports.IsVisible = true;
					flvSearchReports.ItemsSource = arrSearchReportList;
				}
				else
				{
					arrSearchReportList = objSearchReportList;
					if (txtSearch.Text != "" && !String.IsNullOrEmpty(txtSearch.Text) && !String.IsNullOrWhiteSpace(txtSearch.Text))
					{
						// Options 0, 3 and 4 show matches newest first. Other options keep the
						// order the list arrived in.
						if (drpOption.SelectedIndex == 0 || drpOption.SelectedIndex == 3 || drpOption.SelectedIndex == 4)
						{
							// The property is looked up by name through reflection. An empty name
							// or an unknown key finds no property, and the resulting exception
							// ends in the catch below.
							if (objSearchReportList.Where(s => Convert.ToString(s.GetType().GetProperty(bindingContextProperty).GetValue(s, null)).ToLower().Contains(SearchText.ToLower())).Count() <= 0)
							{
								flvSearchReports.IsVisible = false;
								slNoRecords.IsVisible = true;
							}
							else
							{
								slNoRecords.IsVisible = false;
								flvSearchReports.IsVisible = true;
								// If the property is missing, an empty string is used. An empty
								// string only matches an empty search text.
								arrSearchReportList = (List<SearchReportList>)objSearchReportList.Where(s => Convert.ToString(s.GetType().GetProperty(bindingContextProperty) != null ? s.GetType().GetProperty(bindingContextProperty).GetValue(s, null) : "").ToLower().Contains(SearchText.ToLower())).OrderByDescending(s => s.InspectionDate).ToList();
								flvSearchReports.ItemsSource = arrSearchReportList;
							}
						}
						else
						{
							if (objSearchReportList.Where(s => Convert.ToString(s.GetType().GetProperty(bindingContextProperty).GetValue(s, null)).ToLower().Contains(SearchText.ToLower())).Count() <= 0)
							{
								flvSearchReports.IsVisible = false;
								slNoRecords.IsVisible = true;
							}
							else
							{
								slNoRecords.IsVisible = false;
								flvSearchReports.IsVisible = true;
								arrSearchReportList = (List<SearchReportList>)objSearchReportList.Where(s => Convert.ToString(s.GetType().GetProperty(bindingContextProperty) != null ? s.GetType().GetProperty(bindingContextProperty).GetValue(s, null) : "").ToLower().Contains(SearchText.ToLower())).ToList();
								flvSearchReports.ItemsSource = arrSearchReportList;
							}
						}
					}
					else
					{
						// With no text, every report is shown newest first. An empty list shows
						// the no-records panel instead.
						if (objSearchReportList.Count <= 0)
						{
							arrSearchReportList.Clear();
							arrSearchReportList = (List<SearchReportList>)objSearchReportList.OrderByDescending(s => s.InspectionDate).ToList();
							flvSearchReports.ItemsSource = arrSearchReportList;
							flvSearchReports.IsVisible = false;
							slNoRecords.IsVisible = true;
						}
						else
						{
							slNoRecords.IsVisible = false;
							flvSearchReports.IsVisible = true;
							arrSearchReportList = (List<SearchReportList>)objSearchReportList.OrderByDescending(s => s.InspectionDate).ToList();
							flvSearchReports.ItemsSource = arrSearchReportList;
						}
					}
				}
			}
			catch (Exception ex)
            {
            }
        }

		#region "Fetch All SearchReport from local"

		/// <summary>
		/// get SearchReport List
		/// </summary>
		/// <returns>Task.</returns>
		public async Task LoadReportList()
		{
			// If the table is absent, return at once and leave the current list and visibility
			// unchanged.
			bool result = await appDB.TableExists("tblSearchReport");
			if (!result)
				return;
			DataTable dtSearchReportList = await appDB.GetSearchReportList();
			if (dtSearchReportList != null)
			{
				if (dtSearchReportList.Rows.Count > 0)
				{
					List<SearchReportList> lstSearchReportList = (from rw in dtSearchReportList.AsEnumerable()
															   select new SearchReportList()
															   {
																   // Nullable columns default to false, 0 or "". The
																   // other columns are converted directly and fail on a
																   // null value.
																   OCR = Convert.ToString(rw["OCR"]),
																   InspectionId = Convert.ToInt32(rw["SMRId"]),
																   MobileID = Convert.ToInt32(rw["MobileID"]),
																   Mobile_Id = Convert.ToInt32(rw["MobileID"]),
																   InspectionDate = getInspectionDateTemplate(Convert.ToString(rw["InspectionDate"])),
																   FleetNo = Convert.ToString(rw["FleetNo"]),
																   AppView1Reg = Convert.ToString(rw["AppView1Reg"]),
																   Year = Convert.ToInt32(rw["Year"]),
																   AppView1Mileage = Convert.ToString(rw["AppView1Mileage"]),
																   IsTemplateExists = rw["IsTemplateExists"] != DBNull.Value ? Convert.ToBoolean(rw["IsTemplateExists"]) : false,
																   Test = rw["Test"] != DBNull.Value ? Convert.ToInt32(rw["Test"]) : 0,
																   ThirdAPPGTxt = rw["ThirdAPPGTxt"] != DBNull.Value ? Convert.ToString(rw["ThirdAPPGTxt"]) : ""
															   }).OrderByDescending(s => s.InspectionDate).ToList();

					if (lstSearchReportList != null)
					{
						if (lstSearchReportList.IsNotNullOrEmpty())
						{
							// Files are loaded per report with one database query each. A list of
							// n reports makes n queries.
							for (int i = 0; i < lstSearchReportList.Count(); i++)
							{
								string InspectionId = Convert.ToString(lstSearchReportList[i].InspectionId);
								DataTable dtUploadedFiles = await appDB.GetUploadedFilesByInspectionId(InspectionId);
								if (dtUploadedFiles != null)
								{
									if (dtUploadedFiles.Rows.Count > 0)
									{
										List<UploadedFiles> objUploadedFile = (from rw in dtUploadedFiles.AsEnumerable()
																			   select new UploadedFiles
																			   {
																				   ID = Convert.ToInt32(rw["ID"]),
																				   InspectionId = Convert.ToInt32(rw["InspectionId"]),
																				   UploadedFileType = Convert.ToString(rw["UploadedFileType"]),
																				   MobileInspectionId = Convert.ToInt32(rw["MobileID"]),
																				   FileName = Convert.ToString(rw["FileName"]),
																				   MobileFileName = Convert.ToString(rw["MobileFileName"]),
																				   CreatedDate = Convert.ToString(rw["CreatedDate"]),
																				   IsSynced = Convert.ToBoolean(rw["IsSynced"]),
																			   }).ToList();
										lstSearchReportList[i].Files = objUploadedFile;
									}
								}

								((List<SearchReportList>)lstSearchReportList).ForEach(s => s.isVisible = false);
								// The report whose MobileID equals AppSettings.mobileId is the
								// only one marked visible. Its position is saved in
								// indexFormobileId.
								SearchReportList srList = lstSearchReportList.Where(s => s.MobileID == AppSettings.mobileId).FirstOrDefault();
								if (srList != null)
								{
									int indexPos = lstSearchReportList.FindIndex(s => s.MobileID == AppSettings.mobileId);
									lstSearchReportList[indexPos].isVisible = true;
									AppSettings.indexFormobileId = indexPos;
								}


							}
						}
					}
					DataTable dtTemplates = await appDB.GetTemplatesFromId();
					List<Template> arrTemplates = new List<Template>();
					// The flag is cleared before template matching, so a later appearance will not
					// reload unless it is set again.
					AppSettings.reloadList = false;
					if (dtTemplates != null)
					{
						if (dtTemplates.Rows.Count > 0)
						{
							arrTemplates = (from rw in dtTemplates.AsEnumerable()
											select new Template()
											{
												TemplateId = Convert.ToInt32(rw["TemplateId"]),
												SMRTemplateTitle = Convert.ToString(rw["SMRTemplateTitle"]),
											}).ToList();
						}
					}
					int isTemplateMatch = 0;
					foreach (var item in arrTemplates)
					{
						// This counts the reports whose Test value equals this template's
						// TemplateId.
						isTemplateMatch = lstSearchReportList.Where(s => s.Test == item.TemplateId).Count();
						((List<Template>)arrTemplates).ForEach(s => s.isTemplateMatch = isTemplateMatch);
						item.isTemplateMatch = isTemplateMatch;
					}
					// The cached copy is used by FilterSearchReport and Search_TextChanged to
					// refill or restore the list.
					AppSettings.SearchReportInspections = lstSearchReportList;
					FillData(lstSearchReportList);
				}
				else
				{
					// With no rows the loading indicator is hidden, and the old list stays as it
					// was.
					await configLib.HideLoading();
				}
			}
			else
			{
				await configLib.HideLoading();
			}
		}
		#endregion

		/// <summary>
		/// Gets the inspection date template.
		/// </summary>
		/// <param name="SMRInspectionDate">The SMR inspection date.</param>
		/// <returns>System.String.</returns>
		string getInspectionDateTemplate(string SMRInspectionDate)
		{
			try
			{
				// An input of "2023-04-01 10:30:00" gives "2023-04-01". An empty or blank input
				// gives an empty array, and a null input throws. Both reach the catch and return
				// null.
				string[] myDate = SMRInspectionDate.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
				return myDate[0];
			}
			catch (Exception ex)
			{
				return null;
			}
		}

		/// <summary>
		/// <b>Static Module</b> <![CDATA[ It handles Search textBox's Completed Event .]]> 
		/// </summary>
		/// <param name="sender"> Object </param>
		/// <param name="e"> EventArgs </param>
		async void txtSearch_Completed(object sender, EventArgs e)
		{
			try
			{
				Entry searchBar = (Entry)sender;
				// arrSearchBy is indexed by the option picker. A SelectedIndex of -1 throws here
				// and ends in the alert below.
				string filterKey = arrSearchBy[drpOption.SelectedIndex];

				// A user whose automated-search list holds "AUTO SEARCH REPORT BY " plus the
				// current key gets the results popup. Other users get an in-page filter of the
				// shown items.
				if (AppSettings.LoginUserDetails.arrAutomatedSearch.Contains("AUTO SEARCH REPORT BY " + filterKey))
				{
					OnToNewSearchReport();
					AppSettings.SearchText = searchBar.Text.Trim();
					TypedTask SortSearchReportTask = SortSearchReport(searchBar, arrSearchReportList);
					await SortSearchReportTask.ExecuteTask();
				}
				else
				{
					AppSettings.SearchText = searchBar.Text.Trim();
					TypedTask SortSearchReportTask = SortSearchReport(searchBar, (List<SearchReportList>)flvSearchReports.ItemsSource);
					await SortSearchReportTask.ExecuteTask();
				}
			}
			catch (Exception ex)
			{
				TypedTask showAlertTask = ShowAlert(AppResources.Oops, AppResources.SomethingWentWrong, AppResources.OK);
				await showAlertTask.ExecuteTask();
			}
		}

		/// <summary>
		/// <b>Static Module</b> <![CDATA[ It handles btnOption's Clicked Event. ]]>
		/// </summary>
		/// <param name="sender"> Object </param>
		/// <param name="e"> EventArgs </param>
		void btnOption_Clicked(object sender, EventArgs e)
        {
			drpOption.Focus();
		}

		/// <summary>
		/// <b>Static Module</b> <![CDATA[ It handles btnDatabase's Clicked Event. ]]>
		/// </summary>
		/// <param name="sender"> Object </param>
		/// <param name="e"> EventArgs </param>
		void btnDatabase_Clicked(object sender, EventArgs e)
        {
            drpDatabase.Focus();
        }

		System.Threading.CancellationTokenSource cts;

		/// <summary>
		/// Sorts the search report.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="objSearchReportList">The object search report list.</param>
		/// <returns>Task.</returns>
		public async Task SortSearchReport(object sender, List<SearchReportList> objSearchReportList)
        {
            txtSearch.Unfocus();
            Entry searchBar = (Entry)sender;
            // Blank or whitespace text does nothing. The list keeps its current state.
            if (!String.IsNullOrEmpty(searchBar.Text) && !String.IsNullOrWhiteSpace(searchBar.Text))
            {
                // Wait one second after the search text settles before filtering.
                await Task.Delay(1000);
                    await ReportFilter(objSearchReportList);
            }
        }

		/// <summary>
		/// Reports the filter.
		/// </summary>
		/// <param name="searchlist">The searchlist.</param>
		/// <returns>Task.</returns>
		public async Task ReportFilter(List<SearchReportList> searchlist)
		{
			try
			{
				FilterSearchReport(searchlist);

			}
			catch (Exception ex)
			{
				_ = UserDialogs.Instance.AlertAsync(AppResources.SomethingWentWrong, AppResources.Oops, AppResources.OK);
			}
		}

		/// <summary>
		/// To Filter SearchReport
		/// </summary>
		/// <param name="objSearchReportList">The object search report list.</param>
		void FilterSearchReport(List<SearchReportList> objSearchReportList)
        {
            try
            {

                if (!String.IsNullOrEmpty(AppSettings.SearchText) && !String.IsNullOrWhiteSpace(AppSettings.SearchText))
                {
                    // An empty source is refilled from the cached inspections. AddRange adds them
                    // to the passed-in list itself, which may be the ListView's ItemsSource.
                    if (objSearchReportList.Count <= 0)
                    {
                        var items = AppSettings.SearchReportInspections;
                        objSearchReportList.AddRange(items);
                    }
                    // Matching is a case-insensitive substring test on the trimmed search text.
                    // For example "ab1" matches a FleetNo of "XAB12". The property name used here
                    // is the one TextChangedSearch sets from the option picker.
                    if (objSearchReportList.Where(s => Convert.ToString(s.GetType().GetProperty(bindingContextProperty).GetValue(s, null)).ToLower().Contains((AppSettings.SearchText).ToLower().TrimEnd().TrimStart())).Count() <= 0)
                    {
                        flvSearchReports.IsVisible = false;
                        slNoRecords.IsVisible = true;
                    }
                    else
                    {
                        slNoRecords.IsVisible = false;
                        flvSearchReports.IsVisible = true;
                        arrSearchReportList = objSearchReportList.Where(s => Convert.ToString(s.GetType().GetProperty(bindingContextProperty).GetValue(s, null)).ToLower().Contains((AppSettings.SearchText).ToLower().TrimEnd().TrimStart())).OrderByDescending(s => s.InspectionDate).ToList();
                        flvSearchReports.ItemsSource = arrSearchReportList;
                    }
                }
                else
                {
                    // No search text and no reports shows an alert and the empty panel.
                    if (objSearchReportList.Count <= 0)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert(AppResources.message, AppResources.contentnotRecordFound, AppResources.OK);
                        });
                        flvSearchReports.IsVisible = false;
                        slNoRecords.IsVisible = true;
                    }
                    else
                    {
                        slNoRecords.IsVisible = false;
                        flvSearchReports.IsVisible = true;
                        arrSearchReportList = (List<SearchReportList>)objSearchReportList.OrderByDescending(s => s.InspectionDate).ToList();
                        flvSearchReports.ItemsSource = arrSearchReportList;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

		/// <summary>
		/// <b>Static Module</b> <![CDATA[ It handles btnShowAll's Clicked Event. ]]>
		/// </summary>
		/// <param name="sender"> Object </param>
		/// <param name="e"> EventArgs </param>
		async void btnShowAll_Clicked(object sender, EventArgs e)
		{

			TypedTask showAllSearchReportTask = new TypedTask(ShowAllSearchReport, sender, e);
			await showAllSearchReportTask.ExecuteTask();
		}

		/// <summary>
		/// <b>Static Module</b> <![CDATA[ It handles btnSearch's Clicked Event. ]]>
		/// </summary>
		/// <param name="sender"> Object </param>
		/// <param name="e"> EventArgs </param>
		void btnSearch_Clicked(object sender, EventArgs e)
        {
            try
            {
                string filterKey = arrSearchBy[drpOption.SelectedIndex];
                // Database indices 0, 1 and 2 match EastCoast, WestCoast and Euro. Only reports
                // whose Company equals that database are searched.
                switch (drpDatabase.SelectedIndex)
                {
                    case 0:
                        var matchingIdEast = arrSearchReportList.Where(s => s.Company == (int)enDatabases.EastCoast).ToList();
                        // An empty box opens the results popup rather than filtering.
                        if (txtSearch.Text == null || txtSearch.Text == "")
						{
							 OnToNewSearchReport();
						}
						else
                        {
                            if (AppSettings.LoginUserDetails.arrAutomatedSearch.Contains("AUTO SEARCH REPORT BY " + filterKey))
                            {
								OnToNewSearchReport();
							}
                            else
                            {
								SearchFunctionality(matchingIdEast);
								// Reassigned because SearchFunctionality replaces
								// arrSearchReportList with a new list when it finds matches.
								flvSearchReports.ItemsSource = arrSearchReportList;
							}
                        }
                        break;
                    case 1:
                        var matchingIdWest = arrSearchReportList.Where(s => s.Company == (int)enDatabases.WestCoast).ToList();
						if (txtSearch.Text == null || txtSearch.Text == "")
						{
							OnToNewSearchReport();
						}
						else
                        {
                            if (AppSettings.LoginUserDetails.arrAutomatedSearch.Contains("AUTO SEARCH REPORT BY " + filterKey))
                            {
								OnToNewSearchReport();
							}
							else
                            {
								SearchFunctionality(matchingIdWest);
								flvSearchReports.ItemsSource = arrSearchReportList;
							}
                        }
                        break;
                    case 2:
                        var matchingIdEuro = arrSearchReportList.Where(s => s.Company == (int)enDatabases.Euro).ToList();
						if (txtSearch.Text == null || txtSearch.Text == "")
						{
							OnToNewSearchReport();
						}
						else
                        {
                            if (AppSettings.LoginUserDetails.arrAutomatedSearch.Contains("AUTO SEARCH REPORT BY " + filterKey))
                            {
								OnToNewSearchReport();
							}
							else
                            {
								SearchFunctionality(matchingIdEuro);
								flvSearchReports.ItemsSource = arrSearchReportList;
							}
                        }
                        break;
                }

                KeyboardExtentions.HideKeyboard(this);
            }
            catch (Exception ex)
            {
                _ = UserDialogs.Instance.AlertAsync(AppResources.SomethingWentWrong, AppResources.Oops, AppResources.OK);
            }
        }

		/// <summary>
		/// Searches the functionality.
		/// </summary>
		/// <param name="objList">The object list.</param>
		private void SearchFunctionality(List<SearchReportList> objList)
		{
			string filterKey = arrSearchBy[drpOption.SelectedIndex];
			try
			{
				string bindingContextProperty = "";
				switch (filterKey)
				{
					case "InspectionDate":
						bindingContextProperty = "InspectionDate";
						break;
					case "FleetNo":
						bindingContextProperty = "FleetNo";
						break;
					case "AppView1Reg":
						bindingContextProperty = "AppView1Reg";
						break;
					case "Year":
						bindingContextProperty = "Year";
						break;
					case "AppView1Mileage":
						bindingContextProperty = "AppView1Mileage";
						break;
					case "ThirdAPPGTxt":
						bindingContextProperty = "ThirdAPPGTxt";
						break;
					default:
						bindingContextProperty = "";
						break;
				}
				if (!String.IsNullOrEmpty(txtSearch.Text) && !String.IsNullOrWhiteSpace(txtSearch.Text))
				{
					List<SearchReportList> objSearchReportList = new List<SearchReportList>();
					objSearchReportList = objList;
					// If nothing matches, arrSearchReportList is left unchanged. Only the panels
					// switch, showing the empty panel.
					if (objSearchReportList.Where(s => Convert.ToString(s.GetType().GetProperty(bindingContextProperty).GetValue(s, null)).ToLower().Contains(txtSearch.Text.ToLower())).Count() <= 0)
					{
						flvSearchReports.IsVisible = false;
						slNoRecords.IsVisible = true;
					}
					else
					{
						slNoRecords.IsVisible = false;
						flvSearchReports.IsVisible = true;
						arrSearchReportList.Clear();
						arrSearchReportList = (List<SearchReportList>)objSearchReportList.Where(s => Convert.ToString(s.GetType().GetProperty(bindingContextProperty).GetValue(s, null)).ToLower().Contains(txtSearch.Text.ToLower())).OrderByDescending(s => s.InspectionDate).ToList();
					}
				}
				else
				{
					slNoRecords.IsVisible = false;
					flvSearchReports.IsVisible = true;
					Device.BeginInvokeOnMainThread(async () =>
					{
						await DisplayAlert(AppResources.message, AppResources.contentnotRecordFound, AppResources.OK);
						await Task.Delay(50);
					});
				}
			}
			catch (Exception ex)
			{
			}
		}


		/// <summary>
		/// <b>Static Module</b> <![CDATA[ It handles DrpDatabase's SelectedIndexChanged Event. ]]>
		/// </summary>
		/// <param name="sender"> Object </param>
		/// <param name="e"> EventArgs </param>
		void drpDatabase_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				ExtPicker qPicker = (ExtPicker)sender;
				int selectedIndex = qPicker.SelectedIndex;
				// -1 means the selection was cleared, so no database switch runs.
				if (selectedIndex != -1)
				{
					TypedTask dropDatabaseChange = new TypedTask(DropDatabaseChange, sender, e);
					// The task is not awaited. The handler returns before the database switch
					// finishes.
					dropDatabaseChange.ExecuteTask();
				}
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// Drops the database change.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The EventArgs.</param>
		/// <returns>Task.</returns>
		async Task DropDatabaseChange(object sender, EventArgs e)
        {
            try
            {
				// With no option chosen (index -1) no search option is read, so the switch still runs.
				string selectedSearchBy = drpOption.SelectedIndex > -1 ? arrSearchBy[drpOption.SelectedIndex] : "";

				if (drpDatabase.SelectedItem != null)
				{
					arrSearchReportList.Clear();
					slNoRecords.IsVisible = false;
                    switch (drpDatabase.SelectedIndex)
                    {
						case 0:
							AppSettings.selectedDatabase = "EastCoast";
							// The choice is saved to settings so the constructor can restore it
							// next time.
							CrossSettings.Current.AddOrUpdateValue("selectedDatabase","EastCoast");
							TypedTask selectEastCoastDatabaseUpdateTask = new TypedTask(selectEastCoastDatabaseUpdate);
							await selectEastCoastDatabaseUpdateTask.ExecuteTask();
							break;
						case 1:
							AppSettings.selectedDatabase = "WestCoast";
							CrossSettings.Current.AddOrUpdateValue("selectedDatabase", "WestCoast");
							TypedTask selectWestCoastSelectTask = new TypedTask(selectWestCoastSelect);
							await selectWestCoastSelectTask.ExecuteTask();
							break;
						case 2:
							AppSettings.selectedDatabase = "EURO";
							CrossSettings.Current.AddOrUpdateValue("selectedDatabase", "EURO");
							TypedTask selectEuroSelectTask = new TypedTask(selectEuroSelect);
							await selectEuroSelectTask.ExecuteTask();
							break;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

        /// <summary>
        /// Selects the east coast database.
        /// </summary>
        public async Task selectEastCoastDatabaseUpdate()
        {

            // The old connection is closed first, then the user is asked to confirm the delete,
            // and only then is the new database selected.
            TypedTask closeInspectionEastCoastConnectionTask = new TypedTask(closeInspectionEastCoastConnection);
            await closeInspectionEastCoastConnectionTask.ExecuteTask();
            TypedTask askConfirmationAndDeleteTask = new TypedTask(AskConfirmationAndDelete, eEnDatabases.EastCoast);
            await askConfirmationAndDeleteTask.ExecuteTask();
            selectEastCoastDatabase();
        }

        /// <summary>
        /// Selects the west coast database.
        /// </summary>
        public async Task selectWestCoastSelect()
        {
            TypedTask closeInspectionWestCoastConnectionTask = new TypedTask(closeInspectionWestCoastConnection);
            await closeInspectionWestCoastConnectionTask.ExecuteTask();
            TypedTask askConfirmationAndDeleteTask = new TypedTask(AskConfirmationAndDelete, eEnDatabases.WestCoast);
            await askConfirmationAndDeleteTask.ExecuteTask();
            await selectWestCoastDatabase();
        }


		/// <summary>
		/// Selects the euro database.
		/// </summary>
		public async Task selectEuroSelect()
		{
			await closeInspectionEuroConnection();
			await AskConfirmationAndDelete(eEnDatabases.Euro);
			selectEuroDatabase();
		}

		/// <summary>
		/// Drops the option change.
		/// </summary>
		/// <param name="index">The index.</param>
		void DropOptionChange(int index)
        {
            try
            {
                switch (index)
                {
                    case 0:
                        // The list and buttons are updated on the main thread because they are UI
                        // elements.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            slNoRecords.IsVisible = false;
                            arrSearchReportList.Clear();
                            // Option 0 shows all reports newest first and hides the delete button.
                            arrSearchReportList = objSearchReportListAll.OrderByDescending(s => s.InspectionDate).ToList();
                            flvSearchReports.ItemsSource = arrSearchReportList;
                            flvSearchReports.IsVisible = true;
							btnSearch.IsEnabled = true;
							btnSearch.BackgroundColor = Color.FromHex("#43a2f7");
							btnDelete.IsVisible = false;
                        });
                        break;
                    case 1:
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            slNoRecords.IsVisible = false;
                            arrSearchReportList.Clear();
                            // Option 1 shows only reports with IsDeleted equal to 1 and shows the
                            // button used to undelete them.
                            arrSearchReportList = objSearchReportListAll.Where(s => s.IsDeleted == 1).OrderByDescending(s => s.InspectionDate).ToList();
							flvSearchReports.ItemsSource = arrSearchReportList;
							flvSearchReports.IsVisible = true;
							btnSearch.IsEnabled = true;
							btnSearch.BackgroundColor = Color.FromHex("#43a2f7");
							btnDelete.IsVisible = true;
						});
                        break;
                }
            }
            catch (Exception ex)
            {
            }
        }

		/// <summary>
		/// <b>Static Module</b> <![CDATA[ It handles DrpOption's SelectedIndexChanged Event. ]]>
		/// </summary>
		/// <param name="sender"> Object </param>
		/// <param name="e"> EventArgs </param>
		void drpOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ExtPicker qPicker = (ExtPicker)sender;
                int selectedIndex = qPicker.SelectedIndex;
                if (selectedIndex != -1)
                {
                    DropOptionChange(selectedIndex);
                }
            }
            catch (Exception ex)
            {

            }
        }

		/// <summary>
		/// <b>Static Module</b> <![CDATA[ It handles the Focused event of the search textbox. ]]>
		/// </summary>
		/// <param name="sender"> Object </param>
		/// <param name="e"> EventArgs </param>
		void txtSearch_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                TextChangedSearch();


            }
            catch (Exception ex)
            {

            }
        }

		/// <summary>
		/// Texts the changed search.
		/// </summary>
		void TextChangedSearch()
        {
            try
            {
                    // Each branch only maps the chosen option to the property name used by
                    // FilterSearchReport. The mapping is the same for every database.
                    switch (drpDatabase.SelectedIndex)
                    {
                        case 0:
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (!String.IsNullOrEmpty(txtSearch.Text) && !String.IsNullOrWhiteSpace(txtSearch.Text))
                                {
                                    string filterKey = drpOption.SelectedIndex > -1 ? arrSearchBy[drpOption.SelectedIndex] : "";
                                    switch (filterKey)
                                    {
                                        case "InspectionDate":
                                            bindingContextProperty = "InspectionDate";
                                            break;
                                        case "FleetNo":
                                            bindingContextProperty = "FleetNo";
                                            break;
                                        case "AppView1Reg":
                                            bindingContextProperty = "AppView1Reg";
                                            break;
                                        case "Year":
                                            bindingContextProperty = "Year";
                                            break;
                                        case "AppView1Mileage":
                                            bindingContextProperty = "AppView1Mileage";
                                            break;
                                        case "ThirdAPPGTxt":
                                            bindingContextProperty = "ThirdAPPGTxt";
                                            break;
                                        default:
                                            bindingContextProperty = "";
                                            break;
                                    }
                                }
                            });
                            break;
                        case 1:
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (!String.IsNullOrEmpty(txtSearch.Text) && !String.IsNullOrWhiteSpace(txtSearch.Text))
                                {
                                    string filterKey = drpOption.SelectedIndex > -1 ? arrSearchBy[drpOption.SelectedIndex] : "";
                                    switch (filterKey)
                                    {
                                        case "InspectionDate":
                                            bindingContextProperty = "InspectionDate";
                                            break;
                                        case "FleetNo":
                                            bindingContextProperty = "FleetNo";
                                            break;
                                        case "AppView1Reg":
                                            bindingContextProperty = "AppView1Reg";
                                            break;
                                        case "Year":
                                            bindingContextProperty = "Year";
                                            break;
                                        case "AppView1Mileage":
                                            bindingContextProperty = "AppView1Mileage";
                                            break;
                                        case "ThirdAPPGTxt":
                                            bindingContextProperty = "ThirdAPPGTxt";
                                            break;
                                        default:
                                            bindingContextProperty = "";
                                            break;
                                    }
                                }
                            });
                            break;
                        case 2:
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (!String.IsNullOrEmpty(txtSearch.Text) && !String.IsNullOrWhiteSpace(txtSearch.Text))
                                {
                                    string filterKey = drpOption.SelectedIndex > -1 ? arrSearchBy[drpOption.SelectedIndex] : "";
                                    switch (filterKey)
                                    {
                                        case "InspectionDate":
                                            bindingContextProperty = "InspectionDate";
                                            break;
                                        case "FleetNo":
                                            bindingContextProperty = "FleetNo";
                                            break;
                                        case "AppView1Reg":
                                            bindingContextProperty = "AppView1Reg";
                                            break;
                                        case "Year":
                                            bindingContextProperty = "Year";
                                            break;
                                        case "AppView1Mileage":
                                            bindingContextProperty = "AppView1Mileage";
                                            break;
                                        case "ThirdAPPGTxt":
                                            bindingContextProperty = "ThirdAPPGTxt";
                                            break;
                                        default:
                                            bindingContextProperty = "";
                                            break;
                                    }
                                }
                            });
                            break;
                    }
            }
            catch (Exception e)
            {
            }
        }

		/// <summary>
		/// textbox ontextchanged event
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The EventArgs.</param>
		public async void OnSearchBarTextChanged(object sender, TextChangedEventArgs e)
        {
            try
			{
				Entry searchBar = (Entry)sender;
				string filterKey = arrSearchBy[drpOption.SelectedIndex];
				// With automated search, any non-empty text opens the popup. Clearing the text
				// runs the filter on the current results instead.
				if (AppSettings.LoginUserDetails.arrAutomatedSearch.Contains("AUTO SEARCH REPORT BY " + filterKey))
                {
					if (!string.IsNullOrEmpty(e.NewTextValue))
					{
						OnToNewSearchReport();
					}
					else
                    {
						if (arrSearchReportList != null)
						{
							TypedTask SortSearchReportTask = SortSearchReport(searchBar, arrSearchReportList);
							await SortSearchReportTask.ExecuteTask();
						}
						
					}
                }
                else
                {
                    TypedTask SortSearchReportTask = SortSearchReport(searchBar, (List<SearchReportList>)flvSearchReports.ItemsSource);
                    await SortSearchReportTask.ExecuteTask();
                }
            }
            catch (Exception ex)
            {
                _ = UserDialogs.Instance.AlertAsync(AppResources.SomethingWentWrong, AppResources.Oops, AppResources.OK);
            }
        }

		bool isVisibleChkMark;

		/// <summary>
		/// To View Report
		/// </summary>
		/// <param name="SearchResult">The search result.</param>
		/// <returns>Task.</returns>
		async Task viewReport(SearchReportList SearchResult)
        {
			TypedTask toMaintloggingListTask = ToMaintloggingList(SearchResult);
			await toMaintloggingListTask.ExecuteTask();
		}

		/// <summary>
		/// Flvs the search reports flow item selected.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The EventArgs.</param>
		/// <returns>Task.</returns>
		public async Task FlvSearchReportsFlowItemSelected(object sender, EventArgs e)
		{
			ListView selectedItem = (ListView)sender;
			// The position is taken in the current ItemsSource. -1 means the selected item is not
			// in it, and the report is then not opened.
			int selectedIndex = ((List<SearchReportList>)selectedItem.ItemsSource).IndexOf((SearchReportList)selectedItem.SelectedItem);
			SearchReportList item = (SearchReportList)flvSearchReports.SelectedItem;

			int mobileId = item.MobileID;
			int IsIndirectTest = item.Test;
			AppSettings.indirectTest = IsIndirectTest;
			// In selection mode a tap toggles the check mark and marks only this row visible
			// instead of opening the report.
			if (isVisibleChkMark)
			{
				item.IsChecked = !item.IsChecked;
				await Task.Delay(20);
				((List<SearchReportList>)flvSearchReports.ItemsSource).ForEach(s => s.isVisible = false);
				((SearchReportList)flvSearchReports.SelectedItem).isVisible = true;
				TypedTask FlowItemTappedTask = FlowItemTapped(((SearchReportList)flvSearchReports.SelectedItem));
				await FlowItemTappedTask.ExecuteTask();
			}
			else
			{
				// A report flagged deleted in the inspection log is refused with an alert before
				// anything opens.
				DataTable obj = await appDB.GetSMRInspectionLogByMobileId((item.MobileID));
				if (Convert.ToInt32(obj.Rows.Count) > 0 && Convert.ToInt32(obj.Rows[0]["isDeleted"]) == 1)
				{
					UserDialogs.Instance.Alert(AppResources.DeletedInspection);
					return;
				}
				// The template flag is stored globally for the report screen that opens next.
				AppSettings.IsTemplate = item.IsTemplateExists;
				if (selectedIndex > -1)
				{
					await viewReport(item);
				}
			}
		}

		/// <summary>
		/// <b>Static Module</b> <![CDATA[ It handles ItemTapped event of flvSearchReports .]]> 
		/// </summary>
		/// <param name="sender"> Object </param>
		/// <param name="e"> ItemTappedEventArgs </param>
		async void flvSearchReports_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                ListView selectedItem = (ListView)sender;
                // Tapping a deselected row does nothing.
                if (selectedItem.SelectedItem == null)
                    return;
				TypedTask FlvSearchReportsFlowItemSelectedTask = FlvSearchReportsFlowItemSelected(sender, e);
				await FlvSearchReportsFlowItemSelectedTask.ExecuteTask();
			}
            catch (Exception ex)
            {
            }
        }

		/// <summary>
		/// <b>Static Module</b> <![CDATA[ It handles btnDelete's Clicked Event. ]]>
		/// </summary>
		/// <param name="sender"> Object </param>
		/// <param name="e"> EventArgs </param>
		public async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
			{
				UserDialogs.Instance.ShowLoading();
                // Only checked rows of the shown list are passed to deleteUnDelete, one
                // InspectionId at a time. The DeletedValue flag is set before any of those calls.
                List<SearchReportList> CopyflvSearchReports = ((List<SearchReportList>)flvSearchReports.ItemsSource).Where(s => s.IsChecked == true).ToList();
                AppSettings.DeletedValue = true;
                CopyflvSearchReports.ToList().ForEach(s => deleteUnDelete(s.InspectionId));
				UserDialogs.Instance.HideLoading();
				UserDialogs.Instance.Alert(AppResources.Undeleted, AppResources.Pelsaza, AppResources.OK);
				((List<SearchReportList>)flvSearchReports.ItemsSource).Clear();
                AppSettings.reloadList = true;
				TypedTask loadReportListTask = LoadReportList();
				await loadReportListTask.ExecuteTask();
			}
			catch (Exception ex)
            {
                _ = UserDialogs.Instance.AlertAsync(AppResources.SomethingWentWrong, AppResources.Oops, AppResources.OK);

				UserDialogs.Instance.HideLoading();
			}
			
		}

		/// <summary>
		/// <b>Static Module</b> <![CDATA[ It handles Search's TextChanged Event. ]]>
		/// </summary>
		/// <param name="sender"> Object </param>
		/// <param name="e"> EventArgs </param>
		async void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
				// Any change enables Search. Emptying the box also restores the full cached list
				// through FillData.
				btnSearch.IsEnabled = true;
				btnSearch.BackgroundColor = Color.FromHex("#43a2f7");
				if (!string.IsNullOrEmpty(txtSearch.Text))
				{
					btnSearch.IsEnabled = true;
					btnSearch.BackgroundColor = Color.FromHex("#43a2f7");
				}
				else
				{
					// The cache is null until LoadReportList has run with rows, so nothing is
					// restored before that.
					if(AppSettings.SearchReportInspections != null)
					{
						FillData(AppSettings.SearchReportInspections);
					}
				}
            }
            catch (Exception ex)
			{
				_ = UserDialogs.Instance.AlertAsync(AppResources.SomethingWentWrong, AppResources.Oops, AppResources.OK);
			}
		}

		/// <summary>
		/// <b>Static Module</b> <![CDATA[ for selecting all the records]]>
		/// </summary>
		void img_selectAll_Clicked(object sender, EventArgs e)
		{
			// Select-all keeps the row holding the check image and delete button shown, hides
			// the header image, turns on selection mode, then checks every shown row.
			slChkSelectAll.IsVisible = true;
			imgHeader.IsVisible = false;
			imgChkAll.IsVisible = true;

			Device.BeginInvokeOnMainThread(async () =>
			{
				await viewChecker(true);
				((List<SearchReportList>)flvSearchReports.ItemsSource).ForEach(s => s.IsChecked = true);
				btnDelete.IsVisible = true;
			});
		}

		/// <summary>
		/// Views the checker.
		/// </summary>
		/// <param name="status">if set to <c>true</c> [status].</param>
		/// <returns>Task.</returns>
		async Task viewChecker(bool status)
		{
			// true turns selection mode on. false turns it off, hides delete and unchecks every
			// shown row.
			if (status)
			{
				btnDelete.IsVisible = true;
				isVisibleChkMark = true;
			}
			else
			{
				btnDelete.IsVisible = false;
				((List<SearchReportList>)flvSearchReports.ItemsSource).ForEach(s => s.IsChecked = false);
				isVisibleChkMark = false;
			}

		}

	}
}
