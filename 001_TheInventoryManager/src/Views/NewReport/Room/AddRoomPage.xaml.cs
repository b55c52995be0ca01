/*
 * Lets the user choose how many of each room type to add to an inventory, then stores them as
 * inventory room rows. RoomService fills the list view; each plus or minus press adds or removes
 * one reference to the bound room in addRooms and updates its shown count. Saving runs a
 * BackgroundWorker, created in OnAppearing, whose DoWork labels and saves one row per entry
 * without touching controls. It signals through progress codes 1, 2 and 5, which ProgressChanged
 * turns into showing the loader, closing the page, or reporting an error parked in the two
 * exception fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using Acr.UserDialogs;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ios = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using TheInventoryManager.Utility;
using TheInventoryManager.Domain;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using static TheInventoryManager.App;

namespace TheInventoryManager.Views.NewReport.Room
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddRoomPage : ContentPage, IDisposable
	{
		/// <summary>
		/// Replaced by a newly wired worker on every OnAppearing, so the save button needs the page
		/// to have appeared first.
		/// </summary>
		public BackgroundWorker backgroundWorker;
		int inventoryId;
		List<Domain.Local.rooms> rooms;
		/// <summary>
		/// Holds one reference per plus press, so a room pressed three times appears three times
		/// and yields three saved rows.
		/// </summary>
		List<Domain.Local.rooms> addRooms;
		RoomService roomService = new RoomService();
		bool isUsedPropRoom;
		/// <summary>
		/// Filled by DoWork when it fails and read by ProgressChanged on code 5, which logs, shows
		/// and then clears both.
		/// </summary>
		public string exceptionResult = string.Empty;
		public string exceptionMessage = string.Empty;

		public AddRoomPage(int inventoryId)
		{
			InitializeComponent();
			ios.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);

			// On Windows the page hides the system navigation bar and shows its own
			// grdNavigationBar instead.
			Common.Orientation(Utility.Orientation.Unspecified);
			if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
			{
				NavigationPage.SetHasNavigationBar(this, false);
				NavigationPage.SetHasBackButton(this, false);
				grdNavigationBar.IsVisible = true;
			}

			this.inventoryId = inventoryId;
			rooms = new List<Domain.Local.rooms>();

			addRooms = new List<Domain.Local.rooms>();

			BindGIF();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			lblTitle.Text = "Add Rooms";
			GetAllRooms();

			// A new worker is built and wired each time the page appears, so a save always runs on
			// the worker created for this appearance.
			backgroundWorker = new BackgroundWorker
			{
				WorkerSupportsCancellation = true,
				WorkerReportsProgress = true
			};

			backgroundWorker.DoWork +=
				new DoWorkEventHandler(BackgroundWorker_DoWork);
			backgroundWorker.ProgressChanged +=
				new ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
			backgroundWorker.RunWorkerCompleted +=
				new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			// Uses the larger of the two sides, less 60 on Windows; for example 800 by 600 gives
			// 800, or 740 on Windows.
			if (width > height)
			{
				if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
				{
					grdContent.HeightRequest = width - 60;
				}
				else
					grdContent.HeightRequest = width;
			}
			else
			{
				if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
				{
					grdContent.HeightRequest = height - 60;

				}
				else
					grdContent.HeightRequest = height;
			}
		}

		public async void AnnimationIn()
		{
			try
			{
				// First jumps the title 500 units right with no duration, then slides it back over
				// 250 ms; each call awaits a single task.
				await Task.WhenAll
				(
					lblTitle.TranslateTo(500, 0, 0, Easing.Linear)
				);
				await Task.WhenAny
				(
					lblTitle.TranslateTo(0, 0, 250, Easing.Linear)
				);
			}

			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		public void GetAllRooms()
		{
			try
			{
				// Rows are numbered from 1 in No_Of_Index in list order. An empty result leaves
				// the previous ItemsSource in place.
				rooms = roomService.GetAllRooms();

				int indexNo = 1;
				rooms.ForEach(x =>
				{
					x.No_Of_Index = indexNo++;
				});

				if (rooms.Count() > 0)
				{
					flvRooms.ItemsSource = rooms.ToList();
				}
			}
			catch (Exception e)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
				Common.DisplayErrorMessage(e.Message);
			}
			finally
			{
				// Runs even when loading fails, so any loading dialog shown before this call is
				// always dismissed.
				UserDialogs.Instance.HideLoading();
			}
		}

		void btnMinus_Clicked(System.Object sender, System.EventArgs e)
		{
			try
			{
				Domain.Local.rooms obj = (sender as Button).BindingContext as Domain.Local.rooms;
				// Remove drops only the first matching reference, so one press undoes one plus
				// press.
				addRooms.Remove(obj);

				foreach (var r in rooms)
				{
					if (r.r_id == obj.r_id)
					{
						r.roomIndex = obj.roomIndex - 1;

						// The count is clamped at zero, so pressing minus on a room never added
						// still shows 0.
						if (r.roomIndex <= 0)
						{
							r.roomIndex = 0;
						}

						r.RoomCount = Convert.ToString(r.roomIndex);
					}
				}
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		void btnPlus_Clicked(System.Object sender, System.EventArgs e)
		{
			try
			{
				Domain.Local.rooms obj = (sender as Button).BindingContext as Domain.Local.rooms;
				// Each press is one entry of one room, so DoWork's inner loop runs once per entry.
				obj.roomCnt = 1;
				addRooms.Add(obj);

				foreach (var r in rooms)
				{
					if (r.r_id == obj.r_id)
					{
						// RoomCount is built from the old roomIndex before roomIndex is raised, so
						// both end one higher; for example 2 becomes "3".
						r.RoomCount = Convert.ToString(r.roomIndex + 1);
						r.roomIndex = obj.roomIndex + 1;
					}
				}
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		void FlvRooms_Refreshing(System.Object sender, System.EventArgs e)
		{
			try
			{
				flvRooms.IsRefreshing = true;
				GetAllRooms();
				flvRooms.IsRefreshing = false;
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		void btnBack_Clicked(object sender, EventArgs e)
		{
			try
			{
				Navigation.PopAsync();
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		public void Dispose()
		{
			GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
		}

		void FlvRooms_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			try
			{
				var listView = sender as ListView;
				if (listView != null)
				{
					listView.SelectedItem = null; // de-select the row after ripple effect
				}

			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		public void BindGIF()
		{
			try
			{
				string rootpath = "";
				// Platforms other than the three listed keep an empty root, so the URL becomes
				// just "load.html".
				if (Device.OS == TargetPlatform.Android)
				{
					rootpath = "file:///android_asset/";

				}
				else if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
				{
					rootpath = "ms-appx-web:///";
				}
				else if (Device.OS == TargetPlatform.iOS)
				{
					rootpath = iOSResourcePath;
				}

				loading.Source = new UrlWebViewSource { Url = System.IO.Path.Combine(rootpath, "load.html") };
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		async void btnSaveRooms_Clicked(System.Object sender, System.EventArgs e)
		{
			try
			{
				StackLayout btnSaveRooms = (StackLayout)sender;

				await btnSaveRooms.ScaleTo(1.1, 100, Easing.Linear);
				await btnSaveRooms.ScaleTo(1.0, 100, Easing.Linear);

				// A second tap while a save is running is ignored rather than starting another
				// run.
				if (!backgroundWorker.IsBusy)
				{
					backgroundWorker.RunWorkerAsync();
				}
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				// The loader is shown only when there is something to save, but code 2 below still
				// closes the page when addRooms is empty.
				if (addRooms.Count > 0)
				{
					backgroundWorker.ReportProgress(1);
				}

				HashSet<string> usedPropRooms = new HashSet<string>();
				foreach (var room in addRooms)
				{
					// A cancelled run returns before code 2, so the page stays open.
					if (backgroundWorker.CancellationPending)
						return;

					if (room.roomCnt > 0)
					{
						// Fetched once per entry with an empty name; rows from it that are
						// labelled with this room's name but have a different RoomName are added
						// to the count below.
						List<Domain.Local.invrooms> invRoomsRepeatList = roomService.GetItemsByRoomName(inventoryId, string.Empty);
						for (int n = 1; n <= room.roomCnt; n++)
						{
							// Re-queried on each pass so rows saved on earlier passes count toward
							// the next label.
							List<Domain.Local.invrooms> invRooms = roomService.GetItemsByRoomName(inventoryId, room.RoomName);
							int i = invRooms.Count;
							if (invRoomsRepeatList != null && invRoomsRepeatList.Count > 0)
							{
								List<Domain.Local.invrooms> invRoomsRepeat = invRoomsRepeatList.Where(x => x.RoomLabel.Equals(room.RoomName) && x.RoomName.Equals(room.RoomName) == false).ToList();
								if (invRoomsRepeat != null && invRoomsRepeat.Count > 0)
								{
									i = i + invRoomsRepeat.Count;
								}
							}
							// Read per pass, so each new row takes the next order after the last
							// one stored.
							int roomOrder = roomService.GetLastRoomOrderByInvId(inventoryId);
							Domain.Local.invrooms objinvRooms = new Domain.Local.invrooms
							{
								InventoryID = inventoryId,
								RoomName = room.RoomName,
								RoomOrder = roomOrder + 1
							};

							// Worked example: with no Bedroom rows and RoomCount "2", the first
							// entry gets "Bedroom 1"; on the next entry one row exists, i becomes
							// 2, and it is labelled "Bedroom 2" unless that label is already
							// taken.
							if (i >= 1)
							{
								List<Domain.Local.invrooms> singleRooms = invRooms.Where(x => x.RoomName == room.RoomName).ToList();

								i = i + 1;

								// Steps on until no row holds the label, whatever the stored
								// order of the rows.
								while (singleRooms.Any(x => x.RoomLabel == (room.RoomName + " " + i.ToString())))
								{
									i = i + 1;
								}

								objinvRooms.RoomLabel = room.RoomName + " " + i.ToString();
							}
							else
							{
								// A single room with no existing rows keeps the bare name, while
								// several get a number starting at 1.
								if (Convert.ToInt32(room.RoomCount) > 1)
								{
									i = i + 1;
									objinvRooms.RoomLabel = room.RoomName + " " + i.ToString();
								}
								else
								{
									objinvRooms.RoomLabel = room.RoomName;
								}
							}

							if (room.RoomName == "Front of Property" || room.RoomName == "Rear of Property" || room.RoomName == "Meter Cupboard")
							{
								// Each of the three areas is handled once per save; a repeated
								// entry for the same area is skipped.
								if (!usedPropRooms.Add(room.RoomName))
								{
									// The break leaves the inner loop for this entry only; the
									// outer loop moves on to the next entry.
									break;
								}

								isUsedPropRoom = true;

								// When the area already has a row, its order is updated, along
								// with its data rows if there are any, and no new row is saved;
								// otherwise a row labelled with the bare name is saved.
								if (roomService.isExistInvRooms(inventoryId, room.RoomName, room.RoomName))
								{
									roomService.UpdateInvRoomsForProperty(inventoryId, objinvRooms.RoomName, objinvRooms.RoomName, objinvRooms.RoomOrder);
									if (roomService.isExistInvdata(inventoryId, room.RoomName, room.RoomName))
									{
										objinvRooms = new Domain.Local.invrooms
										{
											InventoryID = inventoryId,
											RoomLabel = room.RoomName,
											RoomName = room.RoomName
										};
										roomService.UpdateInvDataForProperty(objinvRooms, room.RoomName);
									}
									break;
								}
								else
								{
									objinvRooms.RoomLabel = room.RoomName;
								}
								roomService.SaveInvRooms(objinvRooms);
								break;
							}
							else
							{
								roomService.SaveInvRooms(objinvRooms);
							}
						}
					}
				}

				// Reached after all entries, and it closes the page via ProgressChanged.
				backgroundWorker.ReportProgress(2);
			}
			catch (Exception ex)
			{
				// Code 5 makes ProgressChanged cancel the worker, hide the loader and show the
				// stored message.
				backgroundWorker.ReportProgress(5);
				exceptionResult = ex.ToString();
				exceptionMessage = ex.Message;
			}
		}

		private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			try
			{
				// Codes match those reported by DoWork: 1 shows the loader, 2 hides it and pops
				// the page, 5 handles a failure.
				if (e.ProgressPercentage == 1)
				{
					grdloader.IsVisible = true;
				}
				else if (e.ProgressPercentage == 2)
				{
					grdloader.IsVisible = false;

					Navigation.PopAsync();
				}
				else if (e.ProgressPercentage == 5)
				{
					backgroundWorker.CancelAsync();
					grdloader.IsVisible = false;

					if (!string.IsNullOrEmpty(exceptionMessage))
					{
						FileManager.SaveLog(Environment.NewLine + " [Error] " + exceptionResult);
						Common.DisplayErrorMessage(exceptionMessage);
						exceptionMessage = string.Empty;
						exceptionResult = string.Empty;
					}
				}
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		private void BackgroundWorker_RunWorkerCompleted(
			object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				// Cancellation is requested after every finished run, whether it succeeded or
				// failed.
				backgroundWorker.CancelAsync();
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
	}
}
