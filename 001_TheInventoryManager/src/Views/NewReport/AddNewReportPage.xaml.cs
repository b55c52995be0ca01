/*
 * Drives the screen that creates or edits a report: it checks the address fields, saves the
 * address and property details, and for a new report copies rows from the chosen template into it.
 * The shared field inventroyId ties the steps together. SaveAddress gives it a value from the
 * counter table when it is 0, and every later save and template copy writes rows under that id, so
 * the address must be saved first. The Next and Previous buttons move positon between 0 and 3 and
 * pass it to ChangeViews. typeName, type and tempReportType decide which property controls are
 * read and which template rows are copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Database;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.MasterPage;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;
using System.Data;

namespace TheInventoryManager.Views.NewReport
{
    public partial class AddNewReportPage : ContentPage
    {
        /// <summary>
        /// Loads the extra tenant comments stored for inventroyId. When there are any, it shows
        /// stkComments, gives stkGeneralNotes one grid row and adds each comment to
        /// txtAdditionalComments on its own line. When there are none, the comment stack is hidden
        /// and the notes take two rows. Text already in the box is kept and the new comments go
        /// after it.
        /// </summary>
        public void CheckTenantComments()
        {
            try
            {
                // A null result and an empty list are handled the same way: both go to the final
                // else branch and hide the comment stack.
                List<TenantApprovalAdditionalComment> tenantCommentList = reportService.GetAdditionalTenantComment(inventroyId);

                if (tenantCommentList != null && tenantCommentList.Count > 0)
                {
                    if (tenantCommentList != null && tenantCommentList.Count > 0)
                    {
                        stkComments.IsVisible = true;
                        // The notes shrink to one row here so the comment stack can use the row
                        // that the else branches give back to the notes.
                        Grid.SetRowSpan(stkGeneralNotes, 1);
                        foreach (var comment in tenantCommentList)
                        {
                            // Only the first comment written into an empty box goes in without a
                            // line break. For example, comments "A" and "B" on an empty box give
                            // "A", a new line, then "B".
                            if (string.IsNullOrEmpty(txtAdditionalComments.Text))
                            {
                                txtAdditionalComments.Text = comment.AdditionalComment;
                            }
                            else
                            {
                                txtAdditionalComments.Text += Environment.NewLine + comment.AdditionalComment;
                            }
                        }
                    }
                    else
                    {
                        stkComments.IsVisible = false;
                        Grid.SetRowSpan(stkGeneralNotes, 2);
                    }
                }
                else
                {
                    stkComments.IsVisible = false;
                    Grid.SetRowSpan(stkGeneralNotes, 2);
                }
            }
            catch (Exception ex)
            {
                // Only the message is shown here. Unlike the other handlers on this page, this one
                // writes nothing to the log file.
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public async void AnnimationRight(Grid grid)
        {
        }

        /// <summary>
        /// Moves the wizard back one step and stops at step 0. isNextBtnClick is set to false so
        /// ChangeViews gets the new position together with the direction of travel. Unlike Next,
        /// this step needs no validation.
        /// </summary>
        private void BtnPrivous_Clicked(object sender, EventArgs e)
        {
            try
            {
                positon--;

                // Clamps the step at the lower end. For example, pressing Previous on step 0 gives
                // -1, which is reset to 0, so ChangeViews gets 0 again.
                if (positon <= 0)
                {
                    positon = 0;
                }

                isNextBtnClick = false;

                ChangeViews(positon);
            }
            catch (Exception ex)
            {
                // The full exception text, stack included, goes to the log, while the user sees
                // only the short message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Moves forward one step, but only when ValidateAddress passes. That check runs on every
        /// step, not only the address step. Leaving step 0 also saves the address, and the step
        /// stops at 3.
        /// </summary>
        private void BtnNext_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (ValidateAddress())
                {
                    // Saving when the user leaves the address step means a new report gets its
                    // inventroyId here, before any later step writes data under it.
                    if (positon == 0)
                    {
                        // Exported reports are never written from here, so Next on an exported
                        // report only changes the view.
                        if (!isExported)
                        {
                            SaveAddress();
                        }
                    }

                    // Clamps the step at the upper end. For example, on step 3 the step becomes 4,
                    // is reset to 3, and ChangeViews shows the last step again.
                    positon = (positon + 1);

                    if (positon >= 3)
                    {
                        positon = 3;
                    }

                    isNextBtnClick = true;

                    ChangeViews(positon);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// The sender is cast to StackLayout, so this handler must be attached to a StackLayout.
        /// Any other sender throws, and the catch block logs it. The button grows to 1.1 and
        /// shrinks back, 100 ms each way, before the save starts.
        /// </summary>
        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnSave = (StackLayout)sender;
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.Linear);
                // SaveReportDetailsLocal is async void, so it is not awaited here. Its errors are
                // caught and shown inside it, not by this catch block.
                SaveReportDetailsLocal();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Copies the template's room rows into the current report and gives them the room order
        /// they will have there. When incKeyExchangeNSOC is false, "Key Exchange" is passed to
        /// GetAllInvRooms as an extra argument; otherwise only the template id is passed. The
        /// result is false when the template has no rooms or an exception is caught.
        /// </summary>
        public bool SaveInvRooms(bool incKeyExchangeNSOC)
        {
            bool issave = false;

            try
            {
                List<invrooms> templateInvRooms = new List<invrooms>();
                if (!incKeyExchangeNSOC)
                {
                    templateInvRooms = templateDbService.GetAllInvRooms(templateInvId, "Key Exchange");
                }
                else
                {
                    templateInvRooms = templateDbService.GetAllInvRooms(templateInvId);
                }

                if (templateInvRooms.Count() > 0)
                {
                    for (int i = 0; i < templateInvRooms.Count(); i++)
                    {
                        invrooms invRoomObj = new invrooms()
                        {
                            InventoryID = inventroyId,
                            RoomLabel = templateInvRooms[i].RoomLabel,
                            RoomName = templateInvRooms[i].RoomName,
                            RoomOrder = templateInvRooms[i].RoomOrder
                        };
                        // This branch sets the room order that is saved. Rooms with a non-zero
                        // order move down one. A room at order 0 also moves to 1, unless it is one
                        // of the four named fixed rooms, which stay at 0. For example, "Kitchen"
                        // at 0 becomes 1, "Front of Property" at 0 stays 0, and "Lounge" at 3
                        // becomes 4.
                        if (templateInvRooms[i].RoomOrder == 0)
                        {
                            if (templateInvRooms[i].RoomName != "Front of Property" && templateInvRooms[i].RoomName != "Rear of Property" && templateInvRooms[i].RoomName != "Meter Cupboard" && templateInvRooms[i].RoomName != "Key Exchange")
                            {
                                invRoomObj.RoomOrder = templateInvRooms[i].RoomOrder + 1;
                            }
                            else
                            {
                                invRoomObj.RoomOrder = templateInvRooms[i].RoomOrder;
                            }
                        }
                        else
                        {
                            invRoomObj.RoomOrder = templateInvRooms[i].RoomOrder + 1;
                        }

                        // issave is overwritten on every pass, so the returned value is only the
                        // result of saving the last room.
                        issave = templateDbService.SaveInvRooms(invRoomObj);
                    }
                }

                return issave;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies the template's item rows into the current report and gives each one a new item_id
        /// that follows the report's existing ids. The incKeyExchangeNSOC flag chooses the
        /// GetAllInvData call the same way it does in SaveInvRooms.
        /// </summary>
        public bool SaveInvData(bool incKeyExchangeNSOC)
        {
            bool issave = false;

            try
            {
                List<invdata> templateInvData = new List<invdata>();
                if (!incKeyExchangeNSOC)
                {
                    templateInvData = templateDbService.GetAllInvData(templateInvId, "Key Exchange");
                }
                else
                {
                    templateInvData = templateDbService.GetAllInvData(templateInvId);
                }

                if (templateInvData.Count() > 0)
                {
                    // Item ids continue from the value returned for this report. For example, 7
                    // gives 8, 9 and 10 for three template rows. A null result starts from 0, so
                    // the rows get 1, 2 and 3.
                    int? itemId = reportService.GetItemIdByInventory(inventroyId) ?? 0;

                    for (int i = 0; i < templateInvData.Count(); i++)
                    {
                        itemId = itemId + 1;

                        // Every field is copied from the template row as it is, except
                        // InventoryID, which points at the new report, and item_id, which comes
                        // from the running counter.
                        invdata invDataObj = new invdata()
                        {
                            InventoryID = inventroyId,
                            AdditionalComments = templateInvData[i].AdditionalComments,
                            Brand = templateInvData[i].Brand,
                            Colour = templateInvData[i].Colour,
                            Condition = templateInvData[i].Condition,
                            DateTimeAdded = templateInvData[i].DateTimeAdded,
                            ItemName = templateInvData[i].ItemName,
                            item_id = itemId.GetValueOrDefault(),
                            RoomLabel = templateInvData[i].RoomLabel,
                            Notes = templateInvData[i].Notes,
                            RoomName = templateInvData[i].RoomName,
                            Qty = templateInvData[i].Qty,
                            OrigCheckinID = templateInvData[i].OrigCheckinID,
                            SectionName = templateInvData[i].SectionName,
                            TypeName = templateInvData[i].TypeName
                        };
                        // As with the rooms, only the result of the last row's save reaches the
                        // caller.
                        issave = templateDbService.SaveInvData(invDataObj);
                    }
                }

                return issave;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies each soc data row from the template into the report. ItemPosition and SOCitem are
        /// kept, and SOCcomment is set to empty, so the report starts with no comments. This method
        /// has no "Key Exchange" variant: it always reads every soc row the template holds.
        /// </summary>
        public bool SaveSocData()
        {
            bool issave = false;

            try
            {
                List<socdata> templateInvData = templateDbService.GetAllSocData(templateInvId);

                if (templateInvData.Count() > 0)
                {
                    for (int i = 0; i < templateInvData.Count(); i++)
                    {
                        socdata invDataObj = new socdata()
                        {
                            InventoryID = inventroyId,
                            ItemPosition = templateInvData[i].ItemPosition,
                            SOCcomment = string.Empty,
                            SOCitem = templateInvData[i].SOCitem
                        };

                        // Only the result of the last row's save is returned. An empty template
                        // returns false.
                        issave = templateDbService.SaveSocData(invDataObj);
                    }
                }

                return issave;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies the template's inspection item headers into the report. For Legionella, each
        /// header keeps the template's FieldCount and TemplateTypeNumber. For other types,
        /// TemplateTypeNumber is selectedInsLayout + 1, and SaveInsSubQs both writes the header's
        /// field rows and supplies FieldCount. For example, layout 3 gives type 4 and FieldCount 3
        /// (Condition, Comments, Recommendations).
        /// </summary>
        public void SaveInvItemHeader(bool isLegionella)
        {
            try
            {
                List<InspectionItemHeader> itemHeaders = templateDbService.GetAllInspItemHeader(templateInvId);
                if (itemHeaders.Count() > 0)
                {
                    for (int i = 0; i < itemHeaders.Count(); i++)
                    {
                        int type = selectedInsLayout + 1;
                        int? fieldcount = 0;

                        if (isLegionella)
                        {
                            fieldcount = itemHeaders[i].FieldCount;
                            type = itemHeaders[i].TemplateTypeNumber;
                        }
                        else
                        {
                            // This call writes the field rows for the header before the header
                            // itself is saved. If SaveInsSubQs fails, it returns 0, and the header
                            // is still saved with FieldCount 0.
                            fieldcount = SaveInsSubQs(itemHeaders[i].ItemID);
                        }

                        InspectionItemHeader itemHeaderObj = new InspectionItemHeader()
                        {
                            ReportID = inventroyId,
                            InspectionCategoryID = itemHeaders[i].InspectionCategoryID,
                            FieldCount = fieldcount,
                            InspectionCategoryName = itemHeaders[i].InspectionCategoryName,
                            InspectionSectionPosition = itemHeaders[i].InspectionSectionPosition,
                            ItemID = itemHeaders[i].ItemID,
                            ItemName = itemHeaders[i].ItemName,
                            ItemPosition = itemHeaders[i].ItemPosition,
                            SubText = itemHeaders[i].SubText,
                            TemplateTypeNumber = type
                        };

                        templateDbService.SaveInspItemHeader(itemHeaderObj);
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
        /// Copies the template's inspection field rows into the report, keeping every field value
        /// and only changing ReportID. In the code shown, this is called from SaveTemplateData only
        /// for Legionella. Other inspection types get their field rows from SaveInsSubQs.
        /// </summary>
        public void SaveInspItems()
        {
            try
            {
                List<InspectionItem> itemHeaders = templateDbService.GetAllInspItems(templateInvId);
                if (itemHeaders.Count() > 0)
                {
                    for (int i = 0; i < itemHeaders.Count(); i++)
                    {
                        InspectionItem itemObj = new InspectionItem()
                        {
                            FieldAnswer = itemHeaders[i].FieldAnswer,
                            FieldName = itemHeaders[i].FieldName,
                            FieldType = itemHeaders[i].FieldType,
                            ItemID = itemHeaders[i].ItemID,
                            ReportID = inventroyId,
                            GuidanceNotes = itemHeaders[i].GuidanceNotes,
                            FieldOptions = itemHeaders[i].FieldOptions
                        };

                        templateDbService.SaveInspItem(itemObj);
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
        /// Writes a fixed set of field rows for one item, chosen by selectedInsLayout, and returns
        /// how many rows it wrote. That count is stored as the header's FieldCount. Each case's
        /// return value must match its number of SaveInspItem calls. A layout outside 1 to 6 writes
        /// nothing and returns 0.
        /// </summary>
        public int SaveInsSubQs(int? itemId)
        {
            try
            {
                switch (selectedInsLayout)
                {
                    case 1:
                        templateDbService.SaveInspItem(inventroyId, itemId, "Comments", 1, "");

                        return 1;

                    case 2:
                        templateDbService.SaveInspItem(inventroyId, itemId, "Comments", 1, "");
                        templateDbService.SaveInspItem(inventroyId, itemId, "Recommendations", 1, "");

                        return 2;

                    case 3:
                        templateDbService.SaveInspItem(inventroyId, itemId, "Condition", 1, "");
                        templateDbService.SaveInspItem(inventroyId, itemId, "Comments", 1, "");
                        templateDbService.SaveInspItem(inventroyId, itemId, "Recommendations", 1, "");

                        return 3;

                    // This layout writes four rating rows with field type 3 plus one Comments row,
                    // which is why it returns 5.
                    case 4:
                        templateDbService.SaveInspItem(inventroyId, itemId, "Excellent", 3, "");
                        templateDbService.SaveInspItem(inventroyId, itemId, "Good", 3, "");
                        templateDbService.SaveInspItem(inventroyId, itemId, "Fair", 3, "");
                        templateDbService.SaveInspItem(inventroyId, itemId, "Poor", 3, "");
                        templateDbService.SaveInspItem(inventroyId, itemId, "Comments", 1, "");

                        return 5;

                    case 5:
                        templateDbService.SaveInspItem(inventroyId, itemId, "Yes/No", 2, "");
                        templateDbService.SaveInspItem(inventroyId, itemId, "Notes", 1, "");

                        return 2;

                    case 6:
                        templateDbService.SaveInspItem(inventroyId, itemId, "Condition", 1, "");
                        templateDbService.SaveInspItem(inventroyId, itemId, "Comments", 1, "");
                        templateDbService.SaveInspItem(inventroyId, itemId, "Recommendations", 1, "");
                        templateDbService.SaveInspItem(inventroyId, itemId, "CO detector", 2, "");

                        return 4;

                    default:
                        return 0;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                // If a call fails partway through a case, the rows already written stay in the
                // database, but 0 is returned as the field count.
                return 0;
            }
        }

        /// <summary>
        /// Builds the address row from the text boxes and either inserts it, giving the report a
        /// new id, or updates the existing row. LocalCreatedDateTime is written on every call,
        /// inserts and updates alike, in the "yyyy-MM-dd HH:mm:ss.ffffff" form with six fraction
        /// digits. Convert.ToDateTime on a DateTime returns the same value, so the culture passed
        /// to it does not change the time.
        /// </summary>
        public void SaveAddress()
        {
            try
            {
                address addressObj = new address()
                {
                    Addr1 = txtAddress1.Text,
                    Addr2 = txtAddress2.Text,
                    County = txtCountry.Text,
                    JobType = typeName,
                    LocalCreatedDateTime = string.Format("{0:yyyy-MM-dd HH:mm:ss.ffffff}", Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-GB"))),
                    Postcode = txtPostcode.Text,
                    PreparedBy = txtPreparedBy.Text,
                    TenantName = txtTenantName.Text,
                    TownCity = txtTownCity.Text,
                    InventoryID = inventroyId,
                    Client = txtClient.Text,
                };

                // ReportTitle is set only when reportTitle has text, so an empty title leaves the
                // address field at its default.
                if (!string.IsNullOrEmpty(reportTitle))
                {
                    addressObj.ReportTitle = reportTitle;
                }

                // Id 0 means the report has not been stored yet. The new id is the last counter
                // value plus one, or 1 when the counter table is empty. For example, CounterNumber
                // 41 gives 42.
                if (inventroyId == 0)
                {
                    var counter = tableService.GetLastIdTable();
                    int invId = (counter != null) ? counter.CounterNumber + 1 : 1;
                    addressObj.InventoryID = invId;

                    reportService.InsertAddress(addressObj);
                    // inventroyId is set only after InsertAddress succeeds. If the insert throws,
                    // it stays 0, and the next save tries to allocate an id again.
                    inventroyId = invId;

                    IdTable idTableObj = new IdTable
                    {
                        CounterNumber = invId
                    };
                    // The new IdTable reuses the existing row's CounterID, so SaveIdTable receives
                    // the same counter row with the new number. When there was no row, the
                    // CounterID is left unset.
                    if (counter != null)
                    {
                        idTableObj.CounterID = counter.CounterID;
                    }
                    tableService.SaveIdTable(idTableObj);
                }
                else
                {
                    // Any id other than 0 updates the existing address. This includes a second
                    // save after Next has already inserted it.
                    reportService.UpdateAddress(addressObj);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Saves the whole form. It refuses exported reports, validates, saves the address and
        /// extra answers, then inserts or updates the property info. The first insert also sets up
        /// the report's template data, and a successful save navigates away. The loading dialog is
        /// hidden in the finally block on every path, including the early return.
        /// </summary>
        public async void SaveReportDetailsLocal()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...");
                // The one-second delay runs before the export check, so even a refused save shows
                // the loading dialog for a second.
                await Task.Delay(1000);

                if (isExported)
                {
                    Common.DisplayInfoMessage(ResourceMessage.rptNotEdited);
                    return;
                }

                // If validation fails, nothing is saved. ValidateAddress has already shown the
                // user a message.
                if (ValidateAddress())
                {
                    SaveAddress();
                    SetAdditionalValues();
                    // When mInvAdditionalQuestions is null, the question list is hidden and
                    // CheckAndSaveAdditionalValue is skipped.
                    if (mInvAdditionalQuestions != null)
                    {
                        slvAdditionalQuestion.IsVisible = true;
                        CheckAndSaveAdditionalValue();
                    }
                    else
                    {
                        slvAdditionalQuestion.IsVisible = false;
                    }

                    // inventroyId is still 0 here only if SaveAddress failed for a new report. In
                    // that case no property info is written.
                    if (inventroyId > 0)
                    {
                        string prop1 = "", prop2 = "", gn = "";

                        // Legionella and Inspection reports read the third and fourth property
                        // pickers and txtOverallComments. All other types read the first two
                        // pickers and txtNotes. An unselected picker (index -1) or a "None" label
                        // is stored as an empty string.
                        if (typeName == "Legionella Risk Assessment" || typeName == "Inspection")
                        {
                            if (drpProperty3.SelectedIndex == -1 || lblDrpProperty3.Text == "None")
                            {
                                prop1 = string.Empty;
                            }
                            else
                            {
                                prop1 = lblDrpProperty3.Text;
                            }

                            if (drpProperty4.SelectedIndex == -1 || lblDrpProperty4.Text == "None")
                            {
                                prop2 = string.Empty;
                            }
                            else
                            {
                                prop2 = lblDrpProperty4.Text;
                            }

                            gn = txtOverallComments.Text != null ? txtOverallComments.Text : string.Empty;
                        }
                        else
                        {
                            if (drpProperty1.SelectedIndex == -1 || lblDrpProperty1.Text == "None")
                            {
                                prop1 = string.Empty;
                            }
                            else
                            {
                                prop1 = lblDrpProperty1.Text;
                            }

                            if (drpProperty2.SelectedIndex == -1 || lblDrpProperty2.Text == "None")
                            {
                                prop2 = string.Empty;
                            }
                            else
                            {
                                prop2 = lblDrpProperty2.Text;
                            }

                            gn = txtNotes.Text != null ? txtNotes.Text : string.Empty;
                        }

                        // Null text in the recommendations box becomes an empty string.
                        // TenantPresent and Landlord are copied as they stand.
                        propertyinfo propInfoObj = new propertyinfo
                        {
                            InventoryID = inventroyId,
                            GeneralNotes = gn,
                            PropertyType1 = prop1,
                            PropertyType2 = prop2,
                            TenantPresent = lblITP.Text,
                            Landlord = txtLanLoard.Text,
                            Recommendations = txtReCommendations.Text != null ? txtReCommendations.Text : string.Empty
                        };

                        // Furnished and Occupied are set only for types other than Legionella and
                        // Inspection. Blank or whitespace-only labels are stored as empty strings.
                        if (typeName != "Legionella Risk Assessment" && typeName != "Inspection")
                        {
                            if (string.IsNullOrWhiteSpace(lblPCF.Text))
                            {
                                propInfoObj.Furnished = string.Empty;
                            }
                            else
                            {
                                propInfoObj.Furnished = lblPCF.Text;
                            }

                            if (string.IsNullOrWhiteSpace(lblPCO.Text))
                            {
                                propInfoObj.Occupied = string.Empty;
                            }
                            else
                            {
                                propInfoObj.Occupied = lblPCO.Text;
                            }
                        }
                        else
                        {
                            propInfoObj.TenantPresent = lblITP.Text;
                        }

                        // When the report has no property info yet, this is its first full save:
                        // it inserts the row and also seeds the report's rows. Later saves take
                        // the update branch, so template data is set up only once per report.
                        if (!reportService.GetIdByPropInfo(inventroyId))
                        {
                            bool isInserted = reportService.InsertPropertyInfo(propInfoObj);

                            if (inventroyId > 0)
                            {
                                if (isInserted)
                                {
                                    // Setup depends on the type. Legionella or Inspection from a
                                    // template calls SaveTemplateData; not from a template, it
                                    // calls SetUpLegionellaTempCreator. Other types call
                                    // SaveTemplateData only when type is "Template" and otherwise
                                    // seed nothing.
                                    if (typeName == "Legionella Risk Assessment" || typeName == "Inspection")
                                    {
                                        if (type != "Template")
                                        {
                                            reportService.SetUpLegionellaTempCreator(inventroyId);
                                        }
                                        else
                                        {
                                            SaveTemplateData();
                                        }
                                    }
                                    else
                                    {
                                        if (type == "Template")
                                        {
                                            SaveTemplateData();
                                        }
                                    }

                                    // A new report opens the report page as the new root. In edit
                                    // mode, Windows and WinPhone do the same, while other
                                    // platforms go back to the previous page. PopAsync is not
                                    // awaited.
                                    if (!isEditMode)
                                    {
                                        NavigateTo(new InventoryReportPage(inventroyId, type, accountNo, reportLayout, isExported));
                                    }
                                    else
                                    {
                                        if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                                        {
                                            NavigateTo(new InventoryReportPage(inventroyId, type, accountNo, reportLayout, isExported));
                                        }
                                        else
                                        {
                                            Navigation.PopAsync();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Updating only rewrites the property info and navigates. No template
                            // data is copied again.
                            bool isUpdated = reportService.UpdatePropertyInfo(propInfoObj);

                            if (inventroyId > 0)
                            {
                                if (isUpdated)
                                {
                                    if (!isEditMode)
                                    {
                                        NavigateTo(new InventoryReportPage(inventroyId, type, accountNo, reportLayout, isExported));
                                    }
                                    else
                                    {
                                        if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                                        {
                                            NavigateTo(new InventoryReportPage(inventroyId, type, accountNo, reportLayout, isExported));
                                        }
                                        else
                                        {
                                            Navigation.PopAsync();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On an error, the loading dialog is hidden here and again in the finally block.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Copies template rows into the new report, based on tempReportType and typeName. For
        /// "Inventory + Check In" templates, it copies rooms, items and soc data. For Inspection
        /// and Legionella, it copies item headers, plus field rows for Legionella. The return value
        /// comes only from SaveSocData in the first branch and stays false in the second.
        /// </summary>
        public bool SaveTemplateData()
        {
            bool issave = false;

            try
            {
                if (tempReportType == "Inventory + Check In")
                {
                    // "Key Exchange" rows are included for every type except "Inventory" and "Mid
                    // Term". For example, "Check Out" gives true, so all rows are copied, while
                    // "Inventory" gives false.
                    var keyExchangeSocOption = typeName != "Inventory" && typeName != "Mid Term" ? true : false;
                    issave = SaveInvRooms(keyExchangeSocOption);
                    issave = SaveInvData(keyExchangeSocOption);
                    issave = SaveSocData();
                }
                else if (typeName == "Inspection" || typeName == "Legionella Risk Assessment")
                {
                    var isLegionella = typeName == "Legionella Risk Assessment" ? true : false;
                    SaveInvItemHeader(isLegionella);

                    if (isLegionella)
                    {
                        SaveInspItems();
                    }
                }

                return issave;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Replaces the master page's menu and detail, placing mPage at the root of a new
        /// NavigationPage, so the previous detail stack is dropped. Swipe gestures are turned back
        /// on. The navigation bar is hidden on Windows and WinPhone and shown on other platforms.
        /// </summary>
        private void NavigateTo(Page mPage)
        {
            try
            {
                Common.MasterPage.Master = new MenuPage();
                Common.MasterPage.Detail = new NavigationPage(mPage) { BarBackgroundColor = Color.FromHex("#0274BE"), BarTextColor = Color.White };
                Common.MasterPage.IsGestureEnabled = true;

                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    NavigationPage.SetHasNavigationBar(mPage, false);
                }
                else
                {
                    NavigationPage.SetHasNavigationBar(mPage, true);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Checks Address 1, then Postcode, then Prepared By, and stops at the first one that is
        /// missing, so only one message is shown at a time. A field holding only whitespace is
        /// cleared. For example, a filled address with a postcode of "  " clears the postcode,
        /// shows its message and returns false, without checking Prepared By.
        /// </summary>
        public bool ValidateAddress()
        {
            bool isvalidate = true;

            try
            {
                if (string.IsNullOrEmpty(txtAddress1.Text) || string.IsNullOrWhiteSpace(txtAddress1.Text))
                {
                    txtAddress1.Text = string.Empty;
                    Common.DisplayInfoMessage(ResourceMessage.requiredAddress1);
                    isvalidate = false;
                }
                else if (string.IsNullOrEmpty(txtPostcode.Text) || string.IsNullOrWhiteSpace(txtPostcode.Text))
                {
                    txtPostcode.Text = string.Empty;
                    Common.DisplayInfoMessage(ResourceMessage.requiredPostcode);
                    isvalidate = false;
                }
                else if (string.IsNullOrEmpty(txtPreparedBy.Text) || string.IsNullOrWhiteSpace(txtPreparedBy.Text))
                {
                    txtPreparedBy.Text = string.Empty;
                    Common.DisplayInfoMessage(ResourceMessage.requiredPrepared);
                    isvalidate = false;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                // An exception counts as a failed check, so Next and Save stop.
                return false;
            }

            return isvalidate;
        }

        /// <summary>
        /// Builds the list of property kinds and sorts it, so the extra entries appear in
        /// alphabetical order, not in the order written. For example, "Annexe" comes before
        /// "Apartment". The tap popup uses this sorted propertyList.
        /// </summary>
        private void FillProperty()
        {
            try
            {
                dropProperty1.Clear();

                propertyList = new List<string>()
                {
                    " ",
                    "Apartment",
                    "Bedsit",
                    "Bungalow",
                    "Converted Flat",
                    "Cottage",
                    "HMO",
                    "House",
                    "Maisonette",
                    "Purpose Built Flat",
                    "Room",
                    "Studio Apartment",
                    "Tenement",
                    "Townhouse",
                    "Other",
                    "Coach House",
                    "Barn Conversion",
                    "Annexe"
                };
                propertyList = propertyList.OrderBy(x => x).ToList();

                // Each picker gets its own copy of the list, made by ToList, so they never share
                // one list instance.
                drpProperty1.ItemsSource = propertyList.ToList();

                drpProperty3.ItemsSource = propertyList.ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Fills dropProperty2 and propertyTypeList with the same six entries, left in the order
        /// written. The second and fourth pickers are bound to copies of dropProperty2, not of
        /// propertyTypeList.
        /// </summary>
        private void FillPropertyType()
        {
            try
            {
                dropProperty2.Clear();
                dropProperty2.Add(" ");
                dropProperty2.Add("Detached");
                dropProperty2.Add("Semi Detached");
                dropProperty2.Add("Mid Terrace");
                dropProperty2.Add("End Terrace");
                dropProperty2.Add("Linked Detached");

                propertyTypeList = new List<string>()
                {
                    " ",
                    "Detached",
                    "Semi Detached",
                    "Mid Terrace",
                    "End Terrace",
                    "Linked Detached"
                };

                drpProperty2.ItemsSource = dropProperty2.ToList();

                drpProperty4.ItemsSource = dropProperty2.ToList();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Clearing before adding means repeated calls leave exactly the two YES and NO options,
        /// never duplicates.
        /// </summary>
        private void FillPCO()
        {
            try
            {
                pCO.Clear();
                pCO.Add("YES");
                pCO.Add("NO");
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Clears and refills the furnished options with YES and NO, so running it again does not
        /// duplicate them.
        /// </summary>
        private void FillPCF()
        {
            try
            {
                pCF.Clear();
                pCF.Add("YES");
                pCF.Add("NO");
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Clears and refills the tenant-present options with YES and NO, so running it again does
        /// not duplicate them.
        /// </summary>
        private void FillITP()
        {
            try
            {
                iTP.Clear();
                iTP.Add("YES");
                iTP.Add("NO");
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void DrpProperty1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void DrpProperty2_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens a popup listing propertyList and waits for its isRefresh event. The event's sender
        /// is the chosen text. "Cancel" and null change nothing. "None" sets only the label, which
        /// the save path then stores as empty. Any other choice sets both the label and the
        /// picker's SelectedItem.
        /// </summary>
        private void DrpProperty1_Tapped(object sender, EventArgs e)
        {
            try
            {
                RoomOptionMenuPopupPage roomOption = new RoomOptionMenuPopupPage(propertyList.ToArray(), ResourceMessage.selectProperty);

                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(roomOption);

                // The handler is attached to this popup instance only. Each tap creates a new
                // popup with its own handler.
                roomOption.isRefresh += (object se, EventArgs ev) =>
                {
                    string roomName = se as string;

                    if (roomName != "Cancel")
                    {
                        if (roomName != null)
                        {
                            if (roomName == "None")
                            {
                                lblDrpProperty1.Text = roomName;
                            }
                            else
                            {
                                lblDrpProperty1.Text = roomName;
                                drpProperty1.SelectedItem = roomName;
                            }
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
    }
}
