/*
 * Two click handlers on the review page switch a multi-select delete mode on and off. The text of
 * lblDelete holds the mode: "Multiple Delete" means normal view, and any other text means delete
 * mode is on. The first tap flags every row of the current list and redraws it with delete
 * controls. The next tap counts the checked rows and, if there are any, pushes a confirmation
 * popup. That popup's isRefresh event deletes the checked items, then resets the mode and reloads
 * the room. The close handler resets the mode without deleting anything.
 */
using System;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.Popup.Confirmation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
	public partial class ReviewPage : ContentPage
	{
		private async void btnDeleteItems_Clicked(object sender,EventArgs e)
		{
			try
			{

				// The sender is cast to StackLayout; any other sender type throws, and the catch
				// block reports it.
				StackLayout btnAddItems = (StackLayout)sender;
				// A short pop animation scales to 1.1 and back to 1, each over 100 ms, and
				// finishes before any state changes.
				await btnAddItems.ScaleTo(1.1, 100, Easing.Linear);
				await btnAddItems.ScaleTo(1, 100);
				if (lblDelete.Text == "Multiple Delete")
				{
					lblDelete.Text = "Delete Items";
					// The chained assignment sets both to false, so the room cannot be switched
					// and no items can be added while rows are being picked.
					frmRoomLabel.IsEnabled = btnAddItems1.IsVisible= false;
				    // If no room is selected, SelectedItem is null, this call throws, and the
				    // catch below reports the error.
				    if (!string.IsNullOrEmpty( drpRoomLabel.SelectedItem.ToString()))
					{
						// roomLabel picks the list: the two named schedule lists each have their
						// own data, and every other room uses the inventory rows.
						if(reviewViewModel.roomLabel== "Cleaning Schedule")
                        {
							// Every row gets _IsDeleteItem set to true before the redraw;
							// GetHashCode on the enum passes its integer value as the schedule
							// type code.
							reviewViewModel.cleaningData.ForEach(x => x._IsDeleteItem = true);
							await reviewViewModel.CustomDesignForCleaningAndMaintenance(reviewViewModel.cleaningData, BasicDictionaryType.CleaningSchedule.GetHashCode());
                        }
						else if (reviewViewModel.roomLabel == "Maintenance")
						{
							reviewViewModel.maintenanceData.ForEach(x => x._IsDeleteItem = true);
							await reviewViewModel.CustomDesignForCleaningAndMaintenance(reviewViewModel.maintenanceData, BasicDictionaryType.MaintenanceSchedule.GetHashCode());
						}
						else
						{
							reviewViewModel.invDatas.ForEach(x => x._IsDeleteItem = true);
							await reviewViewModel.CustomDesign(reviewViewModel.invDatas);
						}
						// The close button appears so the user can leave delete mode without
						// removing anything.
						btnClose.IsVisible = true;
                    }
				}
				else
				{
					if (reviewViewModel.roomLabel == "Cleaning Schedule")
					{
						// The count of checked rows both decides whether to prompt and goes into
						// the popup message.
						int count = reviewViewModel.cleaningData.Where(x => x.IsDeleteCheckItem == true).Count();
						if (count > 0)
						{
							// The message is resource text + count + " items from " + room + ".",
							// so 3 checked rows in Cleaning Schedule end with "3 items from
							// Cleaning Schedule."
							DeleteConfirmationPopupPage deleteConfirmationPopupPage = new DeleteConfirmationPopupPage(TheInventoryManager.Resource.ResourceMessage.deleteItems, TheInventoryManager.Resource.ResourceMessage.deleteReviewItemMessage + count.ToString() + " items from " + reviewViewModel.roomLabel + ".");
							// PushAsync is not awaited; the answer comes back later through the
							// isRefresh event subscribed just below.
							Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(deleteConfirmationPopupPage);
							deleteConfirmationPopupPage.isRefresh += (sen, eve) =>
							{

								// sen is converted to bool as the user's answer; only true
								// deletes, but the mode is reset either way.
								if (Convert.ToBoolean(sen))
								{
									foreach (invdata inv in reviewViewModel.cleaningData.Where(x => x.IsDeleteCheckItem == true))
									{
										// For schedule rows, only the actions tied to the item id
										// and the schedule type code are removed.
										actionService.deleteActionsByItemId(inv.item_id,inventoryId, BasicDictionaryType.CleaningSchedule.GetHashCode());
									}
								}
								// The reset re-enables the room picker and add button and restores
								// the normal label text. It reloads the room, then copies the
								// empty-state label and the delete-button visibility from the view
								// model.
								btnAddItems1.IsVisible = frmRoomLabel.IsEnabled = true;
								lblDelete.Text = "Multiple Delete";
								reviewViewModel.GetRoomLabelByInvId(inventoryId, drpRoomLabel.SelectedItem.ToString(), default(Point));
								lblNoRecords.IsVisible = reviewViewModel.IsLblNoRecords;
								lblNoRecords.Text = reviewViewModel.lblNoRecords;
								btnDeleteItem.IsVisible = reviewViewModel.IsDeleteVisible;
								roomName = reviewViewModel.roomName;
								btnClose.IsVisible = false;
							};
						}
						else
						{
							// With nothing checked, no popup is shown; delete mode simply ends and
							// the room reloads.
							btnAddItems1.IsVisible=  frmRoomLabel .IsEnabled= true;
							lblDelete.Text = "Multiple Delete";
							reviewViewModel.GetRoomLabelByInvId(inventoryId, drpRoomLabel.SelectedItem.ToString(), default(Point));
							lblNoRecords.IsVisible = reviewViewModel.IsLblNoRecords;
							lblNoRecords.Text = reviewViewModel.lblNoRecords;
							btnDeleteItem.IsVisible = reviewViewModel.IsDeleteVisible;
							roomName = reviewViewModel.roomName;
							btnClose.IsVisible = false;
						}
					}
					else if (reviewViewModel.roomLabel == "Maintenance")
					{
						// This mirrors the cleaning branch, using maintenanceData and the
						// MaintenanceSchedule type code.
						int count = reviewViewModel.maintenanceData.Where(x => x.IsDeleteCheckItem == true).Count();
						if (count > 0)
						{
							DeleteConfirmationPopupPage deleteConfirmationPopupPage = new DeleteConfirmationPopupPage(TheInventoryManager.Resource.ResourceMessage.deleteItems, TheInventoryManager.Resource.ResourceMessage.deleteReviewItemMessage + count.ToString() + " items from " + reviewViewModel.roomLabel + ".");
							Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(deleteConfirmationPopupPage);
							deleteConfirmationPopupPage.isRefresh += (sen, eve) =>
							{

								if (Convert.ToBoolean(sen))
								{
									foreach (invdata inv in reviewViewModel.maintenanceData.Where(x => x.IsDeleteCheckItem == true))
									{
										actionService.deleteActionsByItemId(inv.item_id, inventoryId, BasicDictionaryType.MaintenanceSchedule.GetHashCode());
									}
								}
								btnAddItems1.IsVisible = frmRoomLabel.IsEnabled = true;
								lblDelete.Text = "Multiple Delete";
								reviewViewModel.GetRoomLabelByInvId(inventoryId, drpRoomLabel.SelectedItem.ToString(), default(Point));
								lblNoRecords.IsVisible = reviewViewModel.IsLblNoRecords;
								lblNoRecords.Text = reviewViewModel.lblNoRecords;
								btnDeleteItem.IsVisible = reviewViewModel.IsDeleteVisible;
								roomName = reviewViewModel.roomName;
								btnClose.IsVisible = false;
							};
						}
						else
						{
							btnAddItems1.IsVisible = frmRoomLabel.IsEnabled = true;
							lblDelete.Text = "Multiple Delete";
							reviewViewModel.GetRoomLabelByInvId(inventoryId, drpRoomLabel.SelectedItem.ToString(), default(Point));
							lblNoRecords.IsVisible = reviewViewModel.IsLblNoRecords;
							lblNoRecords.Text = reviewViewModel.lblNoRecords;
							btnDeleteItem.IsVisible = reviewViewModel.IsDeleteVisible;
							roomName = reviewViewModel.roomName;
							btnClose.IsVisible = false;
						}
					}
					else
					{
						// Rows for any room other than the two schedules come from invDatas.
						int count = reviewViewModel.invDatas.Where(x => x.IsDeleteCheckItem == true).Count();

						if (count > 0)
						{
							DeleteConfirmationPopupPage deleteConfirmationPopupPage = new DeleteConfirmationPopupPage(TheInventoryManager.Resource.ResourceMessage.deleteItems, TheInventoryManager.Resource.ResourceMessage.deleteReviewItemMessage + count.ToString() + " items from " + reviewViewModel.roomLabel + ".");
							Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(deleteConfirmationPopupPage);

							deleteConfirmationPopupPage.isRefresh += (sen, eve) =>
							{
								if (Convert.ToBoolean(sen))
								{
									foreach (invdata inv in reviewViewModel.invDatas.Where(x => x.IsDeleteCheckItem == true))
									{
										// For each checked item, draft media goes first, then
										// photos, then actions for check-out jobs, and the item
										// data itself is deleted last.
										sectionItemService.DeleteDraftMedia(inventoryId, inv.item_id);
										reportService.DeleteInvPhoto(inventoryId, inv.item_id);
										// The address depends only on inventoryId, yet it is
										// fetched once per checked item.
										address address = reportService.GetAddressByInventoryId(inventoryId);
										// Actions are removed only when an address exists and its
										// job type is exactly "Check Out".
										if (address != null && address.JobType == "Check Out")
										{
											actionService.deleteActionsByItemId(inv.item_id,inventoryId);
										}
										reportService.DeleteInvData(inventoryId, inv.item_id);
									}
								}
								btnAddItems1.IsVisible = frmRoomLabel.IsEnabled= true;
								lblDelete.Text = "Multiple Delete";
								reviewViewModel.GetRoomLabelByInvId(inventoryId, drpRoomLabel.SelectedItem.ToString(), default(Point));
								lblNoRecords.IsVisible = reviewViewModel.IsLblNoRecords;
								lblNoRecords.Text = reviewViewModel.lblNoRecords;
								btnDeleteItem.IsVisible = reviewViewModel.IsDeleteVisible;
								roomName = reviewViewModel.roomName;
								btnClose.IsVisible = false;
							};
						}
						else
						{
							btnAddItems1.IsVisible = frmRoomLabel.IsEnabled = true;
							lblDelete.Text = "Multiple Delete";
							reviewViewModel.GetRoomLabelByInvId(inventoryId, drpRoomLabel.SelectedItem.ToString(), default(Point));
							lblNoRecords.IsVisible = reviewViewModel.IsLblNoRecords;
							lblNoRecords.Text = reviewViewModel.lblNoRecords;
							btnDeleteItem.IsVisible = reviewViewModel.IsDeleteVisible;
							roomName = reviewViewModel.roomName;
							btnClose.IsVisible = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The full exception is appended to the log file with an [Error] prefix, and only
				// its message is shown to the user.
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// This handler leaves delete mode with no deletion, applying the same reset as above
		/// except that roomName is not copied.
		/// </summary>
		private async void btnClose_Clicked(object sender, EventArgs e)
		{
			try
			{

				StackLayout btnAddItems = (StackLayout)sender;
				await btnAddItems.ScaleTo(1.1, 100, Easing.Linear);
				await btnAddItems.ScaleTo(1, 100);
				btnAddItems1.IsVisible = frmRoomLabel.IsEnabled = true;
				lblDelete.Text = "Multiple Delete";
				btnClose.IsVisible = false;
				// The room is reloaded through the view model so the list is redrawn for normal
				// viewing.
				reviewViewModel.GetRoomLabelByInvId(inventoryId, drpRoomLabel.SelectedItem.ToString(), default(Point));
				lblNoRecords.IsVisible = reviewViewModel.IsLblNoRecords;
				lblNoRecords.Text = reviewViewModel.lblNoRecords;
				btnDeleteItem.IsVisible = reviewViewModel.IsDeleteVisible;
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

	}
}
