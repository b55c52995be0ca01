                                // Handles the action picked from a saved report's option list and
                                // the follow-up navigation. A confirmed delete removes the local
                                // photo, meter-image and generated .docx files of every selected
                                // report, then deletes those reports through the report service.
                                // Convert, Open and Download pass work to other pages or helpers.
                                // Convert paths write shared transfer fields before building the
                                // target page and reset them afterwards. Inventory-type
                                // conversions are chosen by the last word of the option text and
                                // by whether it contains a "+".
                                MasterPage.Detail.Navigation.PushAsync(new LoginDetails.LoginDetails(AccountNumber, true));
                        // Confirmation dialog settings; the file and record removal below runs
                        // only after the user accepts with the OK text.
                        Message = strDeleteConfMsg,
                        Title = strDeleteCOnfTitle,
                        OkText = strYes,
                        CancelText = strCancel                       
                            foreach (var v in mAddresses.ToList().Where(x => x.IsSelect == true))
                            {
                                // Template data is loaded before any deletion, because the stored
                                // photo and meter-image paths are only reachable while the report
                                // still exists; the second loop that deletes the records must come
                                // after this one.
                                TemplateContainerSource tmpDataSource = convertReportService.GetInspectionDetailbyReportId(v.InventoryID);
                                // Comparison against the shared constant; the next branch compares
                                // against the literal "Inspection", and both run the same cleanup.
                                if (v.JobType == Inspection)

                                {
                                    // Once the data source is non-null, its header collection is
                                    // read for Count without its own null check.
                                    if (tmpDataSource != null && tmpDataSource.ItemPropertyHeaders.Count > 0)
                                    {
                                        // Each nested collection is enumerated through ToList, so
                                        // the loop walks over a copy of the list.
                                        foreach (var photohead in tmpDataSource.ItemPropertyHeaders.ToList())
                                        {
                                            // Headers with no fields are skipped; the field
                                            // collection is read for Count without a null check.
                                            if (photohead.ItemPropertyFields.Count > 0)
                                            {
                                                foreach (var photofield in photohead.ItemPropertyFields.ToList())
                                                {
                                                    // Alert entries may carry a photo path; a null or
                                                    // empty alert list is skipped.
                                                    if (photofield.ItemPropertyAlertData != null && photofield.ItemPropertyAlertData.Count > 0)
                                                    {
                                                        foreach (var alert in photofield.ItemPropertyAlertData.ToList())
                                                        {
                                                            // Empty or null paths are skipped, so alerts without
                                                            // a photo delete nothing.
                                                            string strphotoPath = alert.PhotoPath;
                                                            if (!string.IsNullOrEmpty(strphotoPath))
                                                            {
                                                                strphotoPath = Path.GetFileName(strphotoPath);
                                                                string strphotoimagePath = Path.Combine(FileManager.CreateDocumentFolder(), strphotoPath);
                                                                // Only a file present on disk is deleted.
                                                                if (File.Exists(strphotoimagePath))
                                                                {
                                                                    File.Delete(strphotoimagePath);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // Meter-reading images are handled separately from
                                                    // alert photos and are checked even when the field
                                                    // has no alerts.
                                                    SourceData Source = photofield.Source;
                                                    if (Source != null && Source.InspectionMeterReadingData != null && Source.InspectionMeterReadingData.Count > 0)
                                                    {
                                                        // Each reading's MeterImage goes through the same
                                                        // file-name-only mapping into the document folder as
                                                        // the alert photos.
                                                        foreach (var takeReading in Source.InspectionMeterReadingData.ToList())
                                                        {
                                                            string strphotoPath = takeReading.MeterImage;
                                                            if (!string.IsNullOrEmpty(strphotoPath))
                                                            {
                                                                strphotoPath = Path.GetFileName(strphotoPath);
                                                                string strphotoimagePath = Path.Combine(FileManager.CreateDocumentFolder(), strphotoPath);
                                                                if (File.Exists(strphotoimagePath))
                                                                {
                                                                    File.Delete(strphotoimagePath);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                        }

                                    }
                                    // The generated report name must match the one used when the
                                    // document was created, or the .docx is left behind.
                                    var docPath = string.Empty;
                                    // Title "Flat 2" with InventoryID 15 gives
                                    // "InspectionReport_Flat 2_15.docx"; a null or empty title
                                    // gives "InspectionReport_15.docx".
                                    if (!string.IsNullOrEmpty(v.ReportTitle))
                                    {
                                        docPath = $"InspectionReport_{v.ReportTitle}_{v.InventoryID.ToString()}.docx";
                                    }
                                    else
                                    {
                                        docPath = $"InspectionReport_{v.InventoryID.ToString()}.docx";
                                    }
                                    // The .docx sits directly in the document folder, like the
                                    // photos.
                                    var filename = Path.Combine(FileManager.CreateDocumentFolder(), docPath);
                                    if (File.Exists(filename))
                                    {
                                        File.Delete(filename);
                                    }
                                }
                                else if (v.JobType == "Inspection")
                                {
                                    if (tmpDataSource != null && tmpDataSource.ItemPropertyHeaders.Count > 0)
                                    {
                                        foreach (var photohead in tmpDataSource.ItemPropertyHeaders.ToList())
                                        {
                                            if (photohead.ItemPropertyFields.Count > 0)
                                            {
                                                foreach (var photofield in photohead.ItemPropertyFields.ToList())
                                                {
                                                    if (photofield.ItemPropertyAlertData != null && photofield.ItemPropertyAlertData.Count > 0)
                                                    {
                                                        foreach (var alert in photofield.ItemPropertyAlertData.ToList())
                                                        {
                                                            string strphotoPath = alert.PhotoPath;
                                                            if (!string.IsNullOrEmpty(strphotoPath))
                                                            {
                                                                strphotoPath = Path.GetFileName(strphotoPath);
                                                                string strphotoimagePath = Path.Combine(FileManager.CreateDocumentFolder(), strphotoPath);
                                                                if (File.Exists(strphotoimagePath))
                                                                {
                                                                    File.Delete(strphotoimagePath);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    SourceData Source = photofield.Source;
                                                    if (Source != null && Source.InspectionMeterReadingData != null && Source.InspectionMeterReadingData.Count > 0)
                                                    {
                                                        foreach (var takeReading in Source.InspectionMeterReadingData.ToList())
                                                        {
                                                            string strphotoPath = takeReading.MeterImage;
                                                            if (!string.IsNullOrEmpty(strphotoPath))
                                                            {
                                                                strphotoPath = Path.GetFileName(strphotoPath);
                                                                string strphotoimagePath = Path.Combine(FileManager.CreateDocumentFolder(), strphotoPath);
                                                                if (File.Exists(strphotoimagePath))
                                                                {
                                                                    File.Delete(strphotoimagePath);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Name built the same way as above, with or without the title.
                                    var docPath = string.Empty;
                                    if (!string.IsNullOrEmpty(v.ReportTitle))
                                    {
                                        docPath = $"InspectionReport_{v.ReportTitle}_{v.InventoryID.ToString()}.docx";
                                    }
                                    else
                                    {
                                        docPath = $"InspectionReport_{v.InventoryID.ToString()}.docx";
                                    }
                                    var filename = Path.Combine(FileManager.CreateDocumentFolder(), docPath);
                                    if (File.Exists(filename))
                                    {
                                        File.Delete(filename);
                                    }
                                }
                            }

                            // Second pass over the same selection; isDeleted is overwritten on
                            // each call, so afterwards it holds the result for the last selected
                            // report only.
                            foreach (var v in mAddresses.ToList().Where(x => x.IsSelect == true))
                            {
                                isDeleted = convertReportService.DeleteReport(v.InventoryID);
                            }

                            // The success alert is shown regardless of the isDeleted values
                            // returned.
                            await UserDialogs.Instance.AlertAsync(txtDeletedsucessfully, "Information", "OK");
                            // The search page is rebuilt with the current account and server type,
                            // so the deleted reports are no longer listed.
                            NavigateTo(new SearchReportSearchPage(AccountNumber, serverType));
                        case "Convert to New Inspection":
                        case "Convert to Inspection":
                            // Transfer fields are set before the inspection page is constructed,
                            // so the page can read the source report id, layout and type.
                            InspectionTranId = InventoryId  ;
                            // addressData is preferred and address is the fallback; if both are
                            // null the layout becomes null.
                            InspectionTranLayout = addressData?.ReportTitle ?? address?.ReportTitle;
                            InspectionTranType = addressData?.JobType ?? address?.JobType;
                            NavigateTo(new Views.Inspection.InspectionReportMainPage());
                            // The side menu is closed and any popup that opened this menu is
                            // dismissed.
                            MasterPage.IsPresented = false;
                            if (page != null)
                            {
                                await PopupNavigation.PopAsync();
                            }
                            // After navigation the id, layout and type are reset so a later page
                            // does not inherit this conversion, while InventoryTranType is left at
                            // "InspectionTran".
                            InventoryTranType = "InspectionTran";
                            InspectionTranLayout = null;
                            InspectionTranId = 0;
                            InspectionTranType = null;
                            break;
                        case "Open":
                            // Opening from here passes an invoice id of 0.
                            var InvoiceId = 0;
                            // All report details gathered by the caller are handed to
                            // OpenReportMethod, which does the work for this choice.
                            OpenReportMethod(InventoryId, jobType, layout, displayReportId, Exported, databaseType, address, addressData, InvoiceId);
                            break;
                        case "Convert to Legionella Risk Assessment":
                            // Same set, navigate, reset pattern as the inspection conversion,
                            // using the Legionella transfer fields.
                            LegionellaTranId = InventoryId;
                            LegionellaTranLayout = addressData?.ReportTitle ?? address?.ReportTitle;
                            NavigateTo(new Views.NewInspection.LegionellaReport.ReportPage.LegionellaReportPage());
                            MasterPage.IsPresented = false;
                            if (page != null)
                            {
                                await PopupNavigation.PopAsync();
                            }
                            // InspectionTranId is cleared here as well as the Legionella fields.
                            LegionellaTranId = 0;
                            InspectionTranId = 0;
                            LegionellaTranLayout = string.Empty;
                            // After conversion the source report is removed by id and job type, so
                            // this choice replaces the original rather than copying it.
                            DeleteParticularReport(InventoryId, jobType);
                            break;
                        case "Download":
                            // The id is sent as text together with the database type and a false
                            // flag; a null result means the request produced nothing.
                            var stringResult = await GetInventoryDownload(InventoryId.ToString(), databaseType, false);
                            if (stringResult != null)
                            {
                                // The JSON reply is read as an InventoryDownloadBase; it counts as
                                // usable only if it deserializes and carries AddressData.
                                var Response = JsonDeserialize<InventoryDownloadBase>(stringResult);

                                if (Response != null && Response.AddressData != null)
                                {
                                    // The report is saved locally before the success alert, so the
                                    // alert appears only after saving completes.
                                    await SaveDownloadReport(Response);
                                    await UserDialogs.Instance.AlertAsync("File Download Successfully", "Success", "OK");
                                }
                                else
                                {
                                    // A reply without AddressData gets the same failure message as
                                    // an empty response.
                                    await UserDialogs.Instance.AlertAsync("Something went wrong while downloading the report.", "Failed", "OK");
                                }
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Something went wrong while downloading the report.", "Failed", "OK");
                            }
                            break;

                        default:
                            // The last space-separated word of the option text picks the kind of
                            // inventory, so only options ending in one of the five constants reach
                            // the conversion code; any other text does nothing here.
                            var last = selectedIndex.Split(' ').Last();
                            if (last == Inventory || last == Checkin || last == Midterm || last == Checkout || last == Soc)
                            {
                                // IndexOf returns -1 when there is no "+" and 0 when it is the
                                // first character; both go to the single-type branch, and only a
                                // "+" after the first position takes the combined path.
                                var endFirstInv = selectedIndex.IndexOf("+");
                                if (endFirstInv > 0)
                                {
                                    // Combined path: the report id becomes both the first id and
                                    // the old id for the second part, and the second id starts at
                                    // 0.
                                    InventoryTranLayout = addressData?.Layout ?? layout;
                                    InventoryTranType = InventoryNew;
                                    InventoryTranFirstId = InventoryId;
                                    InventoryTranSecondOldId = InventoryId;
                                    InventoryTranSecondId = 0;
                                    // The page is constructed after the fields are set, so they
                                    // are in place when it is built.
                                    NavigateTo(new Views.NewInspection.MainPage.InspectionMainPage());
                                    MasterPage.IsPresented = false;
                                    if (page != null)
                                    {
                                        await PopupNavigation.PopAsync();
                                    }
                                    // After navigation the shared fields go back to empty or zero
                                    // so the next conversion starts clean; InventoryTranFirstId is
                                    // not reset here.
                                    InventoryTranSecondId = 0;
                                    InventoryTranLayout = string.Empty;
                                    InventoryTranType = string.Empty;
                                    InventoryTranFirstOldId = 0;
                                    InventoryTranSecondLayout = string.Empty;
                                    InventoryTranSecondType = null;
                                    InventoryTranSecondOldId = 0;

                                }
                                else
                                {
                                    // Single-type path: each kind sets a layout and a type, and
                                    // the source id goes to a different field depending on the
                                    // kind.
                                    if (last == Inventory)
                                    {
                                        // A plain inventory passes no source id, only the layout
                                        // and type.
                                        InventoryTranLayout = addressData?.Layout ?? layout;
                                        InventoryTranType = "Inventory";
                                        NavigateTo(new Views.NewInspection.MainPage.InspectionMainPage());
                                    }
                                    else if (last == Checkin)
                                    {
                                        InventoryTranLayout = addressData?.Layout ?? layout;
                                        InventoryTranType = "CheckIn";
                                        InventoryTranFirstId = InventoryId;
                                        NavigateTo(new Views.NewInspection.MainPage.InspectionMainPage());
                                    }
                                    else if (last == Checkout)
                                    {
                                        // Checkout stores the source id as the first old id
                                        // instead of the first id.
                                        InventoryTranLayout = addressData?.Layout ?? layout;
                                        InventoryTranType = checkOut;
                                        InventoryTranFirstOldId = InventoryId;
                                        NavigateTo(new Views.NewInspection.MainPage.InspectionMainPage());
                                    }
                                    else
                                    {
                                        // Both Midterm and Soc end here and both are sent as
                                        // "MidTerm" with the source id as the first id.
                                        InventoryTranLayout = addressData?.Layout ?? layout;
                                        InventoryTranType = "MidTerm";
                                        InventoryTranFirstId = InventoryId;
                                        NavigateTo(new Views.NewInspection.MainPage.InspectionMainPage());

                                    }
                                    // Closing the menu, dismissing the popup and resetting the
                                    // fields is shared by all four single-type cases.
                                    MasterPage.IsPresented = false;
                                    if (page != null)
                                    {
                                        await PopupNavigation.PopAsync();
                                    }
                                    // The same reset as the combined path; InventoryTranFirstId is
                                    // again left as set.
                                    InventoryTranSecondId = 0;
                                    InventoryTranLayout = string.Empty;
                                    InventoryTranType = string.Empty;
                                    InventoryTranFirstOldId = 0;
                                    InventoryTranSecondLayout = string.Empty;
                                    InventoryTranSecondType = null;
                                    InventoryTranSecondOldId = 0;
                                }
                            }
                // The detail area is replaced by a new navigation stack rooted at mPage, which
                // drops the previous back stack.
                MasterPage.Detail = new NavigationPage(mPage);
                // The menu swipe gesture is enabled again and the menu is closed so the new page
                // is visible.
                MasterPage.IsGestureEnabled = true;
                MasterPage.IsPresented = false;
