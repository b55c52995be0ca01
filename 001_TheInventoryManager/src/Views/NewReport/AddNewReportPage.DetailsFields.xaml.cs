/*
 * Handles the detail fields of the new-report page: option popups for the property pickers, photo
 * buttons, the occupied and furnished radio-image groups, focus chaining and padding for the text
 * fields, speech input into the note fields, and copying inspection template headers and items
 * into the report. The handlers share page state from the rest of the partial class, mainly
 * inventroyId, typeName, isExported and scrollContent. SaveInspItemHeader must save the header
 * copies and then pass its starting ItemID to SaveInspItem, so that each copied item gets the same
 * ItemID as the copy of its header. Each handler catches its own exceptions, logs them with
 * FileManager.SaveLog and shows the message with Common.DisplayErrorMessage.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.Speak;
using TheInventoryManager.DependencyServices;

namespace TheInventoryManager.Views.NewReport
{
	public partial class AddNewReportPage : ContentPage, IDisposable
	{
		/// <summary>
		/// Opens a RoomOptionMenuPopupPage listing propertyTypeList and listens on its isRefresh
		/// event, which passes the chosen text as the sender. PushAsync is not awaited, so the
		/// handler is attached right after the push starts. "Cancel", or a sender that is not a
		/// string, leaves the field as it was. Any other value, "None" included, goes into both
		/// lblDrpProperty2 and the picker's SelectedItem.
		/// </summary>
		private void DrpProperty2_Tapped(object sender, EventArgs e)
		{
			try
			{
				var actionPopup = new RoomOptionMenuPopupPage(propertyTypeList.ToArray(), ResourceMessage.selectProperty);
				PopupNavigation.PushAsync(actionPopup);

				actionPopup.isRefresh += (s, e1) =>
				{
					// The as cast yields null for a sender that is not a string, and the check
					// below treats that like "Cancel".
					string returnText = s as string;

					if (returnText != "Cancel" && returnText != null)
					{
						if (returnText != "None")
						{
							this.lblDrpProperty2.Text = returnText;
							this.drpProperty2.SelectedItem = returnText;
						}
						else
						{
							this.lblDrpProperty2.Text = returnText;
							this.drpProperty2.SelectedItem = returnText;
						}
					}
				};
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
		/// <summary>
		/// Works like DrpProperty2_Tapped, but the popup lists propertyList rather than
		/// propertyTypeList, and the result goes into lblDrpProperty3 and drpProperty3.
		/// </summary>
		private void DrpProperty3_Tapped(object sender, EventArgs e)
		{
			try
			{
				var actionPopup = new RoomOptionMenuPopupPage(propertyList.ToArray(), ResourceMessage.selectProperty);
				PopupNavigation.PushAsync(actionPopup);
				actionPopup.isRefresh += (s, e1) =>
				{
					string returnText = s as string;

					if (returnText != "Cancel" && returnText != null)
					{
						if (returnText != "None")
						{
							this.lblDrpProperty3.Text = returnText;
							this.drpProperty3.SelectedItem = returnText;
						}
						else
						{
							this.lblDrpProperty3.Text = returnText;
							this.drpProperty3.SelectedItem = returnText;
						}
					}

				};
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
		/// <summary>
		/// Works like DrpProperty2_Tapped on the same propertyTypeList, and writes the result into
		/// lblDrpProperty4 and drpProperty4.
		/// </summary>
		private void DrpProperty4_Tapped(object sender, EventArgs e)
		{
			try
			{
				var actionPopup = new RoomOptionMenuPopupPage(propertyTypeList.ToArray(), ResourceMessage.selectProperty);
				PopupNavigation.PushAsync(actionPopup);
				actionPopup.isRefresh += (s, e1) =>
				{
					string returnText = s as string;

					if (returnText != "Cancel" && returnText != null)
					{
						if (returnText != "None")
						{
							this.lblDrpProperty4.Text = returnText;
							this.drpProperty4.SelectedItem = returnText;
						}
						else
						{
							this.lblDrpProperty4.Text = returnText;
							this.drpProperty4.SelectedItem = returnText;
						}
					}

				};
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// The photo title comes from the enum name with underscores turned into spaces, so
		/// Front_of_Property becomes "Front of Property". isRefresh is cleared before the photo
		/// page is pushed.
		/// </summary>
		private void BtnFOP_Clicked(object sender, EventArgs e)
		{
			try
			{
				isRefresh = false;
				Navigation.PushAsync(new ReportPhotoPage(typeName, inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), type, isExported, false, originalCheckInId));
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
		/// <summary>
		/// Same as BtnFOP_Clicked, with the title "Rear of Property".
		/// </summary>
		private void BtnROP_Clicked(object sender, EventArgs e)
		{
			try
			{
				isRefresh = false;
				Navigation.PushAsync(new ReportPhotoPage(typeName, inventroyId, PhotoEnum.Rear_of_Property.ToString().Replace("_", " "), type, isExported, false, originalCheckInId));
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
		/// <summary>
		/// Same title and arguments as BtnFOP_Clicked, except that the sixth argument is true
		/// instead of false.
		/// </summary>
		private void BtnFCP_Clicked(object sender, EventArgs e)
		{
			try
			{
				isRefresh = false;
				Navigation.PushAsync(new ReportPhotoPage(typeName, inventroyId, PhotoEnum.Front_of_Property.ToString().Replace("_", " "), type, isExported, true, originalCheckInId));
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
		/// <summary>
		/// Stores the given image bytes as an invphoto row for the current report through
		/// reportService.InsertItemPhoto.
		/// </summary>
		public void SavePhotos1(byte[] itemPhoto)
		{
			try
			{

				// itemId is a fresh local that starts at 0 on each call. It stays 0 for
				// "Inspection" and "Legionella Risk Assessment" and becomes 1 for any other
				// typeName, so it does not count up across calls.
				int itemId = 0;
				if (typeName == "Inspection" || typeName == "Legionella Risk Assessment")
				{
					itemId = 0;
				}
				else
				{
					itemId++;
				}
				invphoto objInvPhoto = new invphoto()
				{
					InventoryID = inventroyId,
					item_id = itemId,
					itemPhoto = itemPhoto
				};
				var newKey = reportService.InsertItemPhoto(objInvPhoto);
				// The success message appears only when the insert returns true. A false result
				// shows nothing.
				if (newKey)
				{
					Common.DisplaySuccessMessage(ResourceMessage.photoSaved, 2);
				}
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
		private void SwPCO_Toggled(object sender, ToggledEventArgs e)
		{
		}

		private void PCF_Toggled(object sender, ToggledEventArgs e)
		{
		}

		/// <summary>
		/// Pressing return in each field moves focus to the next one: Address1, Address2, TownCity,
		/// Country, Postcode, TenantName, PreparedBy, then Client.
		/// </summary>
		private void TxtAddress1_Completed(object sender, EventArgs e)
		{
			this.txtAddress2.Focus();
		}

		private void TxtAddress2_Completed(object sender, EventArgs e)
		{
			this.txtTownCity.Focus();
		}

		private void TxtTownCity_Completed(object sender, EventArgs e)
		{
			this.txtCountry.Focus();
		}

		private void TxtCountry_Completed(object sender, EventArgs e)
		{
			this.txtPostcode.Focus();
		}

		private void TxtPostcode_Completed(object sender, EventArgs e)
		{
			this.txtTenantName.Focus();
		}

		private void TxtTenantName_Completed(object sender, EventArgs e)
		{
			this.txtPreparedBy.Focus();
		}

		private void TxtPreparedBy_Completed(object sender, EventArgs e)
		{
			try
			{
				this.txtClient.Focus();
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		private void DrpProperty3_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private void DrpProperty4_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// lblITP mirrors the switch, showing "YES" when it is on and "NO" when it is off.
		/// </summary>
		private void SwITP_Toggled(object sender, ToggledEventArgs e)
		{
			try
			{
				if (e.Value)
				{
					lblITP.Text = "YES";
				}
				else
				{
					lblITP.Text = "NO";
				}
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Adds 100 units of bottom padding to scrollContent while Address1 has focus and sets a
		/// keyboard that capitalizes each word.
		/// </summary>
		private void TxtAddress1_Focused(object sender, FocusEventArgs e)
		{
			try
			{
				scrollContent.Padding = new Thickness(0, 0, 0, 100);
				txtAddress1.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord);
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Same as Address1, but with 300 units of bottom padding.
		/// </summary>
		private void TxtAddress2_Focused(object sender, FocusEventArgs e)
		{
			try
			{
				scrollContent.Padding = new Thickness(0, 0, 0, 300);
				txtAddress2.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord);
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Gives the focused editor a highlight background and a black placeholder, and a keyboard
		/// with sentence capitalization and suggestions. If the sender is not an Editor, the cast
		/// is null and the exception is caught below. Bottom padding of 200 is added on every
		/// platform except Windows.
		/// </summary>
		private void TxtOverallComments_Focused(object sender, FocusEventArgs e)
		{
			try
			{
				(sender as Editor).BackgroundColor = Color.FromHex("#cfe3f1");
				(sender as Editor).PlaceholderColor = Color.Black;
				txtOverallComments.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);

				if (Device.OS != TargetPlatform.Windows)
				{
					scrollContent.Padding = new Thickness(0, 0, 0, 200);
				}
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Removes the focus padding, whichever of the values above was set.
		/// </summary>
		private void TxtAddress1_Unfocused(object sender, FocusEventArgs e)
		{
			try
			{
				scrollContent.Padding = 0;
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Only the padding is reset here. The background and placeholder colors set on focus stay
		/// on the editor.
		/// </summary>
		private void TxtOverallComments_Unfocused(object sender, FocusEventArgs e)
		{
			try
			{
				scrollContent.Padding = 0;
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Same behavior as TxtOverallComments_Focused, applied to txtReCommendations.
		/// </summary>
		private void TxtReCommendations_Focused(object sender, FocusEventArgs e)
		{
			try
			{
				(sender as Editor).BackgroundColor = Color.FromHex("#cfe3f1");
				(sender as Editor).PlaceholderColor = Color.Black;
				txtReCommendations.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Suggestions);

				if (Device.OS != TargetPlatform.Windows)
				{
					scrollContent.Padding = new Thickness(0, 0, 0, 200);
				}
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		private void TxtReCommendations_Unfocused(object sender, FocusEventArgs e)
		{
			try
			{
				scrollContent.Padding = 0;
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// imgOccuYes, imgOccuNo and imgOccuNone act as one radio group, with lblPCO holding the
		/// chosen value.
		/// </summary>
		private void ImgOccuYes_Tapped(object sender, EventArgs e)
		{
			try
			{
				string yes = "icon_Radio_Check.png";
				string uncheck = "icon_Radio_UnCheck.png";

				// A file image source's ToString gives "File: " followed by the file name, so the
				// prefix is removed before comparing. For example, tapping Yes while No is
				// checked: Yes reads "icon_Radio_UnCheck.png", so the else branch checks Yes and
				// unchecks No and None.
				if ((this.imgOccuYes.Source).ToString().Replace("File: ", "") == yes)
				{
					this.imgOccuYes.Source = yes;
				}
				else
				{
					this.imgOccuYes.Source = yes;
					this.imgOccuNo.Source = uncheck;
					this.imgOccuNone.Source = uncheck;
				}

				// The label is set on every tap, whether or not the image was already checked.
				lblPCO.Text = "YES";
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
		/// <summary>
		/// Same radio logic as ImgOccuYes_Tapped: checks No, unchecks the other two and sets lblPCO
		/// to "NO".
		/// </summary>
		private void ImgOccuNo_Tapped(object sender, EventArgs e)
		{
			try
			{
				string yes = "icon_Radio_Check.png";
				string uncheck = "icon_Radio_UnCheck.png";

				if ((this.imgOccuNo.Source).ToString().Replace("File: ", "") == yes)
				{
					this.imgOccuNo.Source = yes;
				}
				else
				{
					this.imgOccuNo.Source = yes;
					this.imgOccuYes.Source = uncheck;
					this.imgOccuNone.Source = uncheck;
				}
				lblPCO.Text = "NO";
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Same radio logic: checks None, unchecks Yes and No and sets lblPCO to "N/A".
		/// </summary>
		private void ImgOccuNone_Tapped(object sender, EventArgs e)
		{
			try
			{
				string yes = "icon_Radio_Check.png";
				string uncheck = "icon_Radio_UnCheck.png";

				if ((this.imgOccuNone.Source).ToString().Replace("File: ", "") == yes)
				{
					this.imgOccuNone.Source = yes;
				}
				else
				{
					this.imgOccuNone.Source = yes;
					this.imgOccuYes.Source = uncheck;
					this.imgOccuNo.Source = uncheck;
				}
				lblPCO.Text = "N/A";
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// The furnished group works like the occupied group, using the imgFurni images and lblPCF.
		/// Here Yes sets "YES".
		/// </summary>
		private void ImgFurniYes_Tapped(object sender, EventArgs e)
		{
			try
			{
				string yes = "icon_Radio_Check.png";
				string uncheck = "icon_Radio_UnCheck.png";

				if ((this.imgFurniYes.Source).ToString().Replace("File: ", "") == yes)
				{
					this.imgFurniYes.Source = yes;
				}
				else
				{
					this.imgFurniYes.Source = yes;
					this.imgFurniNo.Source = uncheck;
					this.imgFurniNone.Source = uncheck;
				}
				lblPCF.Text = "YES";
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
		/// <summary>
		/// Checks imgFurniNo, unchecks the other two and sets lblPCF to "NO".
		/// </summary>
		private void ImgFurniNo_Tapped(object sender, EventArgs e)
		{
			try
			{
				string yes = "icon_Radio_Check.png";
				string uncheck = "icon_Radio_UnCheck.png";

				if ((this.imgFurniNo.Source).ToString().Replace("File: ", "") == yes)
				{
					this.imgFurniNo.Source = yes;
				}
				else
				{
					this.imgFurniNo.Source = yes;
					this.imgFurniYes.Source = uncheck;
					this.imgFurniNone.Source = uncheck;
				}

				lblPCF.Text = "NO";
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Checks imgFurniNone, unchecks the other two and sets lblPCF to "N/A".
		/// </summary>
		private void ImgFurniNone_Tapped(object sender, EventArgs e)
		{
			try
			{
				string yes = "icon_Radio_Check.png";
				string uncheck = "icon_Radio_UnCheck.png";

				if ((this.imgFurniNone.Source).ToString().Replace("File: ", "") == yes)
				{
					this.imgFurniNone.Source = yes;
				}
				else
				{
					this.imgFurniNone.Source = yes;
					this.imgFurniYes.Source = uncheck;
					this.imgFurniNo.Source = uncheck;
				}
				lblPCF.Text = "N/A";
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Copies the template headers of categoryName into the current report, giving them ItemIDs
		/// that follow the report's last one, and then copies their items.
		/// </summary>
		public void SaveInspItemHeader(string categoryName)
		{
			try
			{
				List<InspectionItemHeader> lstInspHeader = templateDbService.GetInspHeaderByCateName(categoryName);
				// The result is nullable. If it is null, .Value below throws
				// InvalidOperationException, the catch logs and shows the error, and no header is
				// saved.
				int? lastItemHeaderCompanyId = reportService.GetLastItemHeaderItemId(inventroyId);
				// itemId keeps the starting value from before the loop and is what gets passed to
				// SaveInspItem. Say the last ItemID is 10 and there are 3 headers: the headers get
				// 11, 12 and 13, and the items of each header get that header's new ItemID.
				int itemId = lastItemHeaderCompanyId.Value;

				// An empty header list saves nothing and does not call SaveInspItem.
				if (lstInspHeader.Count() > 0)
				{
					for (int i = 0; i < lstInspHeader.Count(); i++)
					{
						// The counter is raised before it is used, so the first header gets the
						// last ItemID plus 1.
						lastItemHeaderCompanyId = lastItemHeaderCompanyId + 1;
						InspectionItemHeader objItemHeader = new InspectionItemHeader()
						{
							ReportID = inventroyId,
							InspectionCategoryID = lstInspHeader[i].InspectionCategoryID,
							FieldCount = lstInspHeader[i].FieldCount,
							InspectionCategoryName = lstInspHeader[i].InspectionCategoryName,
							InspectionSectionPosition = lstInspHeader[i].InspectionSectionPosition,
							ItemID = lastItemHeaderCompanyId,
							ItemName = lstInspHeader[i].ItemName,
							ItemPosition = lstInspHeader[i].ItemPosition,
							SubText = lstInspHeader[i].SubText,
							TemplateTypeNumber = lstInspHeader[i].TemplateTypeNumber
						};
						templateDbService.SaveInspItemHeader(objItemHeader);
					}
					int insInventoryId = 8;
					// The items are read from template inventory id 8. This does not depend on
					// categoryName; only items of the headers copied here are copied.
					SaveInspItem(insInventoryId, itemId, lstInspHeader);
				}
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
		/// <summary>
		/// Copies each template item of inventoryId into this report under the copy of its own
		/// header in headers, whose ItemID is lastItemId + 1 + that header's position. Items of
		/// other headers are not copied. Because lastItemId is a value parameter, the caller's
		/// counter is not changed.
		/// </summary>
		public void SaveInspItem(int inventoryId, int lastItemId, List<InspectionItemHeader> headers)
		{
			try
			{
				// Reads every item stored under the template inventoryId, not under the current
				// report.
				List<InspectionItem> lstInspItems = templateDbService.GetAllInspItems(inventoryId);
				if (lstInspItems.Count() > 0)
				{
					for (int j = 0; j < lstInspItems.Count(); j++)
					{
						// Matches the item to a header by ItemID, among only those headers whose
						// ReportID equals inventoryId. The index found doubles as the offset for
						// the new ItemID. For example, with lastItemId 10, an item that matches
						// the header at index 2 becomes ItemID 13. If several headers match, the
						// first one wins.
						int header = headers.FindIndex(h => h.ReportID == inventoryId && h.ItemID == lstInspItems[j].ItemID);
						if (header < 0)
							continue;
						// The copy's ReportID comes from the page field inventroyId, the report
						// being built, while the inventoryId parameter only selects the template
						// items.
						InspectionItem objItem = new InspectionItem()
						{
							ReportID = inventroyId,
							FieldAnswer = lstInspItems[j].FieldAnswer,
							FieldName = lstInspItems[j].FieldName,
							FieldType = lstInspItems[j].FieldType,
							ItemID = lastItemId + 1 + header,
							GuidanceNotes = lstInspItems[j].GuidanceNotes,
							FieldOptions = lstInspItems[j].FieldOptions,
						};
						templateDbService.SaveInspItem(objItem);
					}
				}
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// An exported report pops straight away. Otherwise the user is asked whether to save.
		/// </summary>
		private async void BtnBack_Clicked(object sender, EventArgs e)
		{
			try
			{
				if (isExported)
				{
					Navigation.PopAsync();
				}
				else
				{
					var result = await UserDialogs.Instance.ConfirmAsync("Do you want to save this report?", "Report Details", "Yes", "No");
					// On Yes, SaveReportDetailsLocal runs and this method does not pop the page
					// itself. On No, the page pops without saving.
					if (result)
					{
						SaveReportDetailsLocal();
					}
					else
					{
						Navigation.PopAsync();
					}
				}
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
		/// <summary>
		/// Adds dictated text to txtNotes.
		/// </summary>
		private async void btnSpeechGenNote_Clicked(object sender, EventArgs e)
		{
			try
			{
				string speechText = string.Empty;

				// Pulses the button, scaling it to 1.1 and back to 1 over 100 ms each.
				await this.btnSpeechGenNotes.ScaleTo(1.1, 100);
				await this.btnSpeechGenNotes.ScaleTo(1, 100);
				// On platforms other than iOS, the recognizer returns the text directly. On iOS, a
				// SpeakPopupPage supplies it later through its isRefresh event.
				if (Device.OS != TargetPlatform.iOS)
				{
					string result;

#pragma warning disable CS0618 // Type or member is obsolete
					result = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
#pragma warning restore CS0618 // Type or member is obsolete
					speechText = result;

					// Text that is null, empty or only whitespace is replaced. Otherwise the
					// result is appended as is, with no space added here.
					if (!string.IsNullOrEmpty(txtNotes.Text) && !string.IsNullOrWhiteSpace(txtNotes.Text))
						txtNotes.Text += speechText;
					else
						txtNotes.Text = speechText;
				}
				else
				{
					var speakPopup = new SpeakPopupPage();
					PopupNavigation.PushAsync(speakPopup);

					// This handler runs after the popup reports, by which time this method has
					// returned, so the captured speechText is only used inside the handler.
					speakPopup.isRefresh += (s, e1) =>
					{
						speechText = s as string;

						if (!string.IsNullOrEmpty(txtNotes.Text) && !string.IsNullOrWhiteSpace(txtNotes.Text))
							txtNotes.Text += speechText;
						else
							txtNotes.Text = speechText;
					};
				}
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
		/// <summary>
		/// Same flow as btnSpeechGenNote_Clicked, writing into txtOverallComments.
		/// </summary>
		private async void btnSpeechOverComment_Clicked(object sender, EventArgs e)
		{
			try
			{
				string speechText = string.Empty;

				await this.btnSpeechOverComment.ScaleTo(1.1, 100);
				await this.btnSpeechOverComment.ScaleTo(1, 100);
				if (Device.OS != TargetPlatform.iOS)
				{
					string result;
#pragma warning disable CS0618 // Type or member is obsolete
					result = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
#pragma warning restore CS0618 // Type or member is obsolete
					speechText = result;

					if (!string.IsNullOrEmpty(txtOverallComments.Text) && !string.IsNullOrWhiteSpace(txtOverallComments.Text))
						txtOverallComments.Text += speechText;
					else
						txtOverallComments.Text = speechText;
				}
				else
				{
					var speakPopup = new SpeakPopupPage();
					PopupNavigation.PushAsync(speakPopup);

					speakPopup.isRefresh += (s, e1) =>
					{
						speechText = s as string;

						if (!string.IsNullOrEmpty(txtOverallComments.Text) && !string.IsNullOrWhiteSpace(txtOverallComments.Text))
							txtOverallComments.Text += speechText;
						else
							txtOverallComments.Text = speechText;
					};
				}

			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
		/// <summary>
		/// Same flow as btnSpeechGenNote_Clicked, writing into txtReCommendations.
		/// </summary>
		private async void btnSpeechOverReComm_Clicked(object sender, EventArgs e)
		{
			try
			{
				string speechText = string.Empty;

				await this.btnSpeechOverReComm.ScaleTo(1.1, 100);
				await this.btnSpeechOverReComm.ScaleTo(1, 100);
				if (Device.OS != TargetPlatform.iOS)
				{
					string result;

#pragma warning disable CS0618 // Type or member is obsolete
					result = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
#pragma warning restore CS0618 // Type or member is obsolete
					speechText = result;

					if (!string.IsNullOrEmpty(txtReCommendations.Text) && !string.IsNullOrWhiteSpace(txtReCommendations.Text))
						txtReCommendations.Text += speechText;
					else
						txtReCommendations.Text = speechText;
				}
				else
				{
					var speakPopup = new SpeakPopupPage();
					PopupNavigation.PushAsync(speakPopup);

					speakPopup.isRefresh += (s, e1) =>
					{
						speechText = s as string;

						if (!string.IsNullOrEmpty(txtReCommendations.Text) && !string.IsNullOrWhiteSpace(txtReCommendations.Text))
							txtReCommendations.Text += speechText;
						else
							txtReCommendations.Text = speechText;
					};
				}

			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Shared focus handler for other text fields. It adds 300 units of bottom padding on every
		/// platform except Windows.
		/// </summary>
		private void TxtFocused(object sender, FocusEventArgs e)
		{
			try
			{
				if (Device.OS != TargetPlatform.Windows)
				{
					scrollContent.Padding = new Thickness(0, 0, 0, 300);
				}
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Shared counterpart to TxtFocused, which sets scrollContent's padding back to 0.
		/// </summary>
		private void TxtUnfocused(object sender, FocusEventArgs e)
		{
			try
			{
				scrollContent.Padding = 0;
			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}
	}
}
