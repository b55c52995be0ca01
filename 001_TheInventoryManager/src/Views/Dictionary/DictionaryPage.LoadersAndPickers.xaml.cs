/*
 * Loads the records of one dictionary category from disctionaryService and shows them in the
 * flvDictionarys list. Each loader copies its rows into the shared this.dictionaries list as
 * Domain.Local.Dictionary objects, keeping only an Id and a display name, then binds that list. If
 * there are no rows it shows lblNoRecords instead, and it writes a header with the row count. The
 * picker handlers drive the flow: drpSelectCategory picks a loader directly or fills drpRooms, and
 * drpRooms then leads to drpSection, drpType and GetDictionaryItems for room items. Each later
 * handler reads SelectedItem from the earlier pickers, so the pickers must be chosen in that
 * order.
 */
namespace TheInventoryManager.Views.Dictionary
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TheInventoryManager.Domain.Local;
    using TheInventoryManager.Extention;
    using TheInventoryManager.Services;
    using TheInventoryManager.Utility;
    using Xamarin.Forms;

    /// <summary>
    /// Class for dictionary page .cs
    /// </summary>
    public partial class DictionaryPage : ContentPage, IDisposable
    {
        #region Methods

        /// <summary>
        ///  Method for get all extent of damage
        /// </summary>
        public void GetExtentOfDamage()
        {
            // Any exception from the service or the UI updates is caught below, written to the log
            // file and shown to the user, so the page stays open on failure.
            try
            {
                List<extent> extents = new List<extent>();
                // The empty list made on the line above is replaced by the service result. If the
                // service returns null, the LINQ Count() below throws ArgumentNullException, which
                // ends up in the catch block.
                extents = disctionaryService.GetAllExtents();
                // With no rows, this.dictionaries and flvDictionarys.ItemsSource are left as they
                // were. The list is only hidden, so the previous category's items stay bound
                // behind the empty-state label.
                if (extents.Count() > 0)
                {
                    // A new list is built on each load instead of clearing the old one, so the
                    // list view gets a new ItemsSource reference.
                    this.dictionaries = new List<Domain.Local.Dictionary>();
                    foreach (var item in extents)
                    {
                        Domain.Local.Dictionary dictionary = new Domain.Local.Dictionary();
                        // Extent rows are mapped onto the common Id/DictionaryName shape, e_id
                        // becoming Id and Extent becoming DictionaryName, so the one list template
                        // can show every category.
                        dictionary.Id = item.e_id;
                        dictionary.DictionaryName = item.Extent;
                        this.dictionaries.Add(dictionary);
                    }

                    // Shows the list and hides the no-records label. The add buttons are made
                    // visible on every branch, so records can be added even when the category is
                    // empty.
                    if (this.dictionaries.Count() > 0)
                    {
                        this.flvDictionarys.ItemsSource = this.dictionaries;
                        this.flvDictionarys.IsVisible = true;
                        this.lblNoRecords.IsVisible = false;
                        this.btnAddDictionary.IsVisible = true;
                        this.btnAddDictionary1.IsVisible = true;
                        // AnnimationIn is called on every branch, so it runs whether or not rows
                        // were found.
                        AnnimationIn();
                    }
                    else
                    {
                        this.flvDictionarys.IsVisible = false;
                        this.lblNoRecords.IsVisible = true;
                        this.btnAddDictionary.IsVisible = true;
                        this.btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                }
                else
                {
                    // Empty result: the list is hidden and the no-records label is shown in its
                    // place.
                    this.flvDictionarys.IsVisible = false;
                    this.lblNoRecords.IsVisible = true;
                    this.btnAddDictionary.IsVisible = true;
                    this.btnAddDictionary1.IsVisible = true;
                    AnnimationIn();
                }

                // The header is shown even for zero rows, so the user sees "0 records of ..."
                // rather than a blank header.
                this.grdHeader.IsVisible = true;
                // The count comes from the service result, not from this.dictionaries. For
                // example, 12 extents with "Extent of Damage" selected give: 12 records of "Extent
                // of Damage". This needs a category to be selected; a null SelectedItem throws
                // here, and the catch below handles it.
                this.lblHeader.Text = extents.Count().ToString() + " records of \"" + this.drpSelectCategory.SelectedItem.ToString() + "\"";
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, goes to the log file. The
                // user only sees the message.
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Method for get all comments
        /// </summary>
        public void GetAllComments()
        {
            try
            {
                List<notes> notes = new List<notes>();
                // Loads the comment rows from the service. The same null and empty-result rules
                // apply as in GetExtentOfDamage.
                notes = disctionaryService.GetAllComments();
                // Zero notes leave the earlier list bound but hidden.
                if (notes.Count() > 0)
                {
                    this.dictionaries = new List<Domain.Local.Dictionary>();
                    foreach (var item in notes)
                    {
                        Domain.Local.Dictionary dictionary = new Domain.Local.Dictionary();
                        // NoteID becomes Id and NoteText becomes the display name.
                        dictionary.Id = item.NoteID;
                        dictionary.DictionaryName = item.NoteText;
                        this.dictionaries.Add(dictionary);
                    }

                    if (this.dictionaries.Count() > 0)
                    {
                        // Binding the new list replaces whatever the previous category showed.
                        this.flvDictionarys.ItemsSource = this.dictionaries;
                        this.flvDictionarys.IsVisible = true;
                        this.lblNoRecords.IsVisible = false;
                        this.btnAddDictionary.IsVisible = true;
                        this.btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                    else
                    {
                        this.flvDictionarys.IsVisible = false;
                        this.lblNoRecords.IsVisible = true;
                        this.btnAddDictionary.IsVisible = true;
                        this.btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                }
                else
                {
                    // The empty-state path still shows both add buttons, so the first comment can
                    // be added.
                    this.flvDictionarys.IsVisible = false;
                    this.lblNoRecords.IsVisible = true;
                    this.btnAddDictionary.IsVisible = true;
                    this.btnAddDictionary1.IsVisible = true;
                    AnnimationIn();
                }

                this.grdHeader.IsVisible = true;
                // The header counts the service rows and names the selected category, for example:
                // 3 records of "Comments".
                this.lblHeader.Text = notes.Count().ToString() + " records of \"" + this.drpSelectCategory.SelectedItem.ToString() + "\"";
            }
            catch (Exception ex)
            {
                // Logged first and then shown, as in the other loaders.
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Method for get all items For Dictionary
        /// </summary>
        /// <param name="categoryId">category index for get items</param>
        public void GetAllInspItems(int categoryId)
        {
            try
            {
                List<InspectionItemDictionary> inspectionItemDictionaries = new List<InspectionItemDictionary>();
                // Only the items for the given categoryId come back, so the same page shows one
                // section's inspection items at a time.
                inspectionItemDictionaries = disctionaryService.GetAllInspItemsByCategoryId(categoryId);
                if (inspectionItemDictionaries.Count() > 0)
                {
                    this.dictionaries = new List<Domain.Local.Dictionary>();
                    foreach (var item in inspectionItemDictionaries)
                    {
                        Domain.Local.Dictionary dictionary = new Domain.Local.Dictionary();
                        // InspectionItemDictionaryID becomes Id and ItemName becomes the display
                        // name.
                        dictionary.Id = item.InspectionItemDictionaryID;
                        dictionary.DictionaryName = item.ItemName;
                        this.dictionaries.Add(dictionary);
                    }

                    if (this.dictionaries.Count() > 0)
                    {
                        // Binds the items of the chosen section.
                        this.flvDictionarys.ItemsSource = this.dictionaries;
                        this.flvDictionarys.IsVisible = true;
                        this.lblNoRecords.IsVisible = false;
                        this.btnAddDictionary.IsVisible = true;
                        this.btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                    else
                    {
                        this.flvDictionarys.IsVisible = false;
                        this.lblNoRecords.IsVisible = true;
                        this.btnAddDictionary.IsVisible = true;
                        this.btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                }
                else
                {
                    // A section with no inspection items shows the no-records label and the add
                    // buttons.
                    this.flvDictionarys.IsVisible = false;
                    this.lblNoRecords.IsVisible = true;
                    this.btnAddDictionary.IsVisible = true;
                    this.btnAddDictionary1.IsVisible = true;
                    AnnimationIn();
                }

                this.grdHeader.IsVisible = true;
                // This header has two spaces before the opening quote, and it names the category
                // ("Inspection Items") rather than the section chosen in drpRooms. Example: 5
                // records of  "Inspection Items".
                this.lblHeader.Text = inspectionItemDictionaries.Count().ToString() + " records of  \"" + this.drpSelectCategory.SelectedItem.ToString() + "\"";
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Method for get all cleaning  for dictionary
        /// </summary>
        /// <param name="type">dictionary type</param>
        public void GetAllCleaningShedule(int type)
        {
            try
            {
                // OrderBy sorts by BasicDictionaryID in ascending order, so rows show in ID order
                // whatever order the service returns. The ordered query is deferred, so it runs
                // again at each Count() and at the foreach.
                var dictionaryBasicState = disctionaryService.GetAllBasicDictionary(type).OrderBy(x => x.BasicDictionaryID);
                // A type with no rows leaves the earlier list bound but hidden.
                if (dictionaryBasicState.Count() > 0)
                {
                    this.dictionaries = new List<Domain.Local.Dictionary>();
                    foreach (var item in dictionaryBasicState)
                    {
                        Domain.Local.Dictionary dictionary = new Domain.Local.Dictionary();
                        // BasicDictionaryID becomes Id and DictionaryText becomes the display
                        // name, in the sorted order.
                        dictionary.Id = item.BasicDictionaryID;
                        dictionary.DictionaryName = item.DictionaryText;
                        this.dictionaries.Add(dictionary);
                    }

                    if (this.dictionaries.Count() > 0)
                    {
                        // The bound list keeps the BasicDictionaryID order built above.
                        this.flvDictionarys.ItemsSource = this.dictionaries;
                        this.flvDictionarys.IsVisible = true;
                        this.lblNoRecords.IsVisible = false;
                        this.btnAddDictionary.IsVisible = true;
                        this.btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                    else
                    {
                        this.flvDictionarys.IsVisible = false;
                        this.lblNoRecords.IsVisible = true;
                        this.btnAddDictionary.IsVisible = true;
                        this.btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                }
                else
                {
                    // No rows for this type: the empty-state label and the add buttons are shown.
                    this.flvDictionarys.IsVisible = false;
                    this.lblNoRecords.IsVisible = true;
                    this.btnAddDictionary.IsVisible = true;
                    this.btnAddDictionary1.IsVisible = true;
                    AnnimationIn();
                }

                this.grdHeader.IsVisible = true;
                // Count() runs the sorted query again for the header, for example: 7 records of
                // "Maintenance".
                this.lblHeader.Text = dictionaryBasicState.Count().ToString() + " records of \"" + this.drpSelectCategory.SelectedItem.ToString() + "\"";
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Method for get all inspection Comment for dictionary
        /// </summary>
        /// <param name="categoryId">category index for get items</param>
        public void GetAllInspComments(int categoryId)
        {
            try
            {
                List<InspectionNotesDictionary> inspectionNotesDictionaries = new List<InspectionNotesDictionary>();
                // Gets the inspection notes stored under the given category id.
                inspectionNotesDictionaries = disctionaryService.GetAllInspNoteByCategoryId(categoryId);
                if (inspectionNotesDictionaries.Count() > 0)
                {
                    this.dictionaries = new List<Domain.Local.Dictionary>();
                    foreach (var item in inspectionNotesDictionaries)
                    {
                        Domain.Local.Dictionary dictionary = new Domain.Local.Dictionary();
                        // InspectionNotesDictionaryID becomes Id and InspectionNote becomes the
                        // display name.
                        dictionary.Id = item.InspectionNotesDictionaryID;
                        dictionary.DictionaryName = item.InspectionNote;
                        this.dictionaries.Add(dictionary);
                    }

                    if (this.dictionaries.Count() > 0)
                    {
                        // Replaces the list with the comments of the chosen section.
                        this.flvDictionarys.ItemsSource = this.dictionaries;
                        this.flvDictionarys.IsVisible = true;
                        this.lblNoRecords.IsVisible = false;
                        this.btnAddDictionary.IsVisible = true;
                        this.btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                    else
                    {
                        this.flvDictionarys.IsVisible = false;
                        this.lblNoRecords.IsVisible = true;
                        this.btnAddDictionary.IsVisible = true;
                        this.btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                }
                else
                {
                    // A section with no comments shows the no-records label.
                    this.flvDictionarys.IsVisible = false;
                    this.lblNoRecords.IsVisible = true;
                    this.btnAddDictionary.IsVisible = true;
                    this.btnAddDictionary1.IsVisible = true;
                    AnnimationIn();
                }

                this.grdHeader.IsVisible = true;
                // Unlike the inspection items header, this one names the section chosen in
                // drpRooms. Example: 4 records of "Exterior".
                this.lblHeader.Text = inspectionNotesDictionaries.Count().ToString() + " records of \"" + this.drpRooms.SelectedItem.ToString() + "\"";
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Event Handel for select category change event
        /// </summary>
        /// <param name="sender">An System.Object that contains the sender</param>
        /// <param name="e">An System.EventArgs that contains the event data</param>
        private void drpSelectCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // SelectedIndex -1 means no selection, for example after the picker is reset. The
                // handler then does nothing.
                if (drpSelectCategory.SelectedIndex != -1)
                {
                    // Categories are matched by exact, case-sensitive display text. A picker entry
                    // with any other spelling falls through to the final else.
                    if (this.drpSelectCategory.SelectedItem.ToString() == "Colours")
                    {
                        // For the flat categories the room, section and type pickers are hidden,
                        // because the list loads straight from the category.
                        this.GetDictionaryColour();
                        this.drpRooms.Title = "Select Room";
                        this.drpRooms.IsVisible = false;
                        this.frmSection.IsVisible = false;
                        this.frmType.IsVisible = false;
                    }
                    else if (this.drpSelectCategory.SelectedItem.ToString() == "Conditions")
                    {
                        // This branch hides drpType, while some other branches hide frmType, so
                        // the control that ends up hidden differs by category.
                        this.GetDictionaryConditions();
                        this.drpRooms.Title = "Select Room";
                        this.drpRooms.IsVisible = false;
                        this.frmSection.IsVisible = false;
                        this.drpType.IsVisible = false;
                    }
                    else if (this.drpSelectCategory.SelectedItem.ToString() == "SOC Items")
                    {
                        // SOC Items and SOC Comments share one loader and differ only by the
                        // argument, 1 or 2.
                        this.GetDictionarySocItems(1);
                        this.drpRooms.Title = "Select Room";
                        this.drpRooms.IsVisible = false;
                        this.frmSection.IsVisible = false;
                        this.frmType.IsVisible = false;
                    }
                    else if (this.drpSelectCategory.SelectedItem.ToString() == "SOC Comments")
                    {
                        this.GetDictionarySocItems(2);
                        this.drpRooms.Title = "Select Room";
                        this.drpRooms.IsVisible = false;
                        this.frmSection.IsVisible = false;
                        this.frmType.IsVisible = false;
                    }
                    else if (this.drpSelectCategory.SelectedItem.ToString() == "Items")
                    {
                        // Items is loaded in steps: BindGetAllRooms fills the first picker, then
                        // room, section and type must each be chosen before GetDictionaryItems
                        // shows anything. drpRooms visibility is not set here.
                        this.BindGetAllRooms();
                        this.drpRooms.Title = "Select Room";
                        this.frmSection.IsVisible = false;
                        this.frmType.IsVisible = false;
                        // The add buttons are hidden until a full room/section/type path is chosen
                        // and GetDictionaryItems shows them again.
                        this.btnAddDictionary.IsVisible = false;
                        this.btnAddDictionary1.IsVisible = false;
                    }
                    else if (this.drpSelectCategory.SelectedItem.ToString() == "Extent of Damage")
                    {
                        // Loads the extents straight away. The rest of this branch only hides the
                        // pickers that drill down further.
                        this.GetExtentOfDamage();
                        this.drpRooms.Title = "Select Room";
                        this.drpRooms.IsVisible = false;
                        this.frmSection.IsVisible = false;
                        this.frmType.IsVisible = false;
                    }
                    else if (this.drpSelectCategory.SelectedItem.ToString() == "Comments")
                    {
                        // Loads the comment rows straight away, with no further picker needed.
                        this.GetAllComments();
                        this.drpRooms.Title = "Select Room";
                        this.drpRooms.IsVisible = false;
                        this.frmSection.IsVisible = false;
                        this.drpType.IsVisible = false;
                    }
                    else if (this.drpSelectCategory.SelectedItem.ToString() == "Cleaning Schedule")
                    {
                        // Cleaning Schedule, Maintenance, Fitness for Human Habitation and HHSRS
                        // Checklist all use GetAllCleaningShedule with a different type code.
                        this.GetAllCleaningShedule(0);
                        this.drpRooms.Title = "Select Room";
                        this.drpRooms.IsVisible = false;
                        this.frmSection.IsVisible = false;
                        this.drpType.IsVisible = false;
                    }
                    else if (this.drpSelectCategory.SelectedItem.ToString() == "Maintenance")
                    {
                        // Type code 1 is used for Maintenance.
                        this.GetAllCleaningShedule(1);
                        this.drpRooms.Title = "Select Room";
                        this.drpRooms.IsVisible = false;
                        this.frmSection.IsVisible = false;
                        this.drpType.IsVisible = false;
                    }
                    else if (this.drpSelectCategory.SelectedItem.ToString() == "Fitness for Human Habitation")
                    {
                        // Type code 3 is used for Fitness for Human Habitation.
                        this.GetAllCleaningShedule(3);
                        this.drpRooms.Title = "Select Room";
                        this.drpRooms.IsVisible = false;
                        this.frmSection.IsVisible = false;
                        this.drpType.IsVisible = false;
                    }
                    else if (this.drpSelectCategory.SelectedItem.ToString() == "Inspection Items")
                    {
                        // drpRooms is reused as a section picker for inspection items. Its title
                        // changes to match, and its SelectedIndexChanged handler checks the
                        // category to know which list to load.
                        this.BindInspectionItems();
                        this.drpRooms.Title = "Select Section";
                        this.frmSection.IsVisible = false;
                        this.drpType.IsVisible = false;
                    }
                    else if (this.drpSelectCategory.SelectedItem.ToString() == "Inspection Comments")
                    {
                        // Like Inspection Items, drpRooms then offers sections, and the choice
                        // loads the comments through GetAllInspComments.
                        this.BindInspectionItemsComments();
                        this.drpRooms.Title = "Select Section";
                        this.frmSection.IsVisible = false;
                        this.drpType.IsVisible = false;
                    }
                    else if (this.drpSelectCategory.SelectedItem.ToString() == "HHSRS Checklist")
                    {
                        // Type code 4 is used for HHSRS Checklist.
                        this.GetAllCleaningShedule(4);
                        this.drpRooms.Title = "Select Room";
                        this.drpRooms.IsVisible = false;
                        this.frmSection.IsVisible = false;
                        this.drpType.IsVisible = false;
                    }
                    else
                    {
                        // Unknown category: the list is cleared from view, the drill-down pickers
                        // are hidden and the header is hidden. The add buttons stay visible.
                        this.flvDictionarys.IsVisible = false;
                        this.lblNoRecords.IsVisible = true;
                        this.btnAddDictionary.IsVisible = true;
                        this.btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                        this.drpRooms.IsVisible = false;
                        this.frmSection.IsVisible = false;
                        this.drpType.IsVisible = false;
                        this.drpRooms.Title = "Select Room";
                        this.grdHeader.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Event Handel for select room change event
        /// </summary>
        /// <param name="sender">An System.Object that contains the sender</param>
        /// <param name="e">An System.EventArgs that contains the event data</param>
        private void drpRooms_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Runs only when something is selected. The frmType line below runs in both cases.
                if (drpRooms.SelectedIndex != -1)
                {
                    // The same picker means a section for the two inspection categories and a room
                    // for Items, so the category decides how its text is read.
                    if (this.drpSelectCategory.SelectedItem.ToString() == "Inspection Items")
                    {
                        // Section names are matched to category ids by exact text. A name not
                        // listed here loads nothing, and the current list stays.
                        if (this.drpRooms.SelectedItem.ToString() == "Interior")
                        {
                            this.GetAllInspItems(1);
                        }
                        else if (this.drpRooms.SelectedItem.ToString() == "Exterior")
                        {
                            this.GetAllInspItems(2);
                        }
                        else if (this.drpRooms.SelectedItem.ToString() == "Other")
                        {
                            this.GetAllInspItems(3);
                        }
                        else if (this.drpRooms.SelectedItem.ToString() == "Legionella Items")
                        {
                            // Legionella Items maps to id 4 for items. The comments branch below
                            // expects "Legionella Comments" for its id 4.
                            this.GetAllInspItems(4);
                        }
                    }
                    else if (this.drpSelectCategory.SelectedItem.ToString() == "Inspection Comments")
                    {
                        if (this.drpRooms.SelectedItem.ToString() == "General")
                        {
                            // General exists only for comments and uses id 0. The item sections
                            // start at 1.
                            this.GetAllInspComments(0);
                        }
                        else if (this.drpRooms.SelectedItem.ToString() == "Interior")
                        {
                            this.GetAllInspComments(1);
                        }
                        else if (this.drpRooms.SelectedItem.ToString() == "Exterior")
                        {
                            this.GetAllInspComments(2);
                        }
                        else if (this.drpRooms.SelectedItem.ToString() == "Other")
                        {
                            this.GetAllInspComments(3);
                        }
                        else if (this.drpRooms.SelectedItem.ToString() == "Legionella Comments")
                        {
                            this.GetAllInspComments(4);
                        }
                    }
                    else
                    {
                        // Any other category, which here means Items, treats the selection as a
                        // room name and fills the section picker for that room. The add buttons
                        // stay hidden until a type is chosen.
                        this.BindSections(this.drpRooms.SelectedItem.ToString());
                        this.btnAddDictionary.IsVisible = false;
                        this.btnAddDictionary1.IsVisible = false;
                    }
                }

                // The type frame is hidden after every room change, so a type picked for an
                // earlier room cannot stay on screen.
                this.frmType.IsVisible = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Event Handel for drpSection change event
        /// </summary>
        /// <param name="sender">An System.Object that contains the sender</param>
        /// <param name="e">An System.EventArgs that contains the event data</param>
        private void drpSection_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // BindType runs only for a real selection, using the room and section texts.
                // drpRooms must already hold a selection, or ToString() on a null SelectedItem
                // throws into the catch.
                if (drpSection.SelectedIndex != -1)
                {
                    this.BindType(this.drpRooms.SelectedItem.ToString(), this.drpSection.SelectedItem.ToString());
                }

                // The list is hidden after any section change, so items from the previous type
                // stay out of view until a new type is picked.
                this.flvDictionarys.IsVisible = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Event Handel for drpType change event
        /// </summary>
        /// <param name="sender">An System.Object that contains the sender</param>
        /// <param name="e">An System.EventArgs that contains the event data</param>
        private void drpType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Needs selections in drpRooms and drpSection as well, because all three picker
                // texts are passed on.
                if (drpType.SelectedIndex != -1)
                {
                    // Room, section and type names are passed as text. The service finds the
                    // matching section items by these names.
                    this.GetDictionaryItems(this.drpRooms.SelectedItem.ToString(), this.drpSection.SelectedItem.ToString(), this.drpType.SelectedItem.ToString());
                }
            }
            catch (Exception ex)
            {
                // Errors here are shown to the user but not written to the log file, unlike the
                // other handlers.
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Method for get dictionary items
        /// </summary>
        /// <param name="roomName">room name</param>
        /// <param name="sectionName">section name</param>
        /// <param name="typeName">type name</param>
        public void GetDictionaryItems(string roomName, string sectionName, string typeName)
        {
            try
            {
                List<sectionitems> sectionItems = new List<sectionitems>();
                // Looks up the section items by the three names. The empty and null rules of the
                // other loaders apply here too.
                sectionItems = this.disctionaryService.GetAllItems(roomName, sectionName, typeName);
                if (sectionItems.Count() > 0)
                {
                    this.dictionaries = new List<Domain.Local.Dictionary>();
                    foreach (var item in sectionItems)
                    {
                        Domain.Local.Dictionary dictionary = new Domain.Local.Dictionary();
                        // s_id becomes Id and ItemName becomes the display name.
                        dictionary.Id = item.s_id;
                        dictionary.DictionaryName = item.ItemName;
                        this.dictionaries.Add(dictionary);
                    }

                    if (this.dictionaries.Count() > 0)
                    {
                        // Showing the list also brings back the add buttons hidden while drilling
                        // down through the Items pickers.
                        this.flvDictionarys.ItemsSource = this.dictionaries;
                        this.flvDictionarys.IsVisible = true;
                        this.lblNoRecords.IsVisible = false;
                        this.btnAddDictionary.IsVisible = true;
                        this.btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                    else
                    {
                        this.flvDictionarys.IsVisible = false;
                        this.lblNoRecords.IsVisible = true;
                        this.btnAddDictionary.IsVisible = true;
                        this.btnAddDictionary1.IsVisible = true;
                        AnnimationIn();
                    }
                }
                else
                {
                    // A type with no items still shows the add buttons, so the first item can be
                    // added.
                    this.flvDictionarys.IsVisible = false;
                    this.lblNoRecords.IsVisible = true;
                    this.btnAddDictionary.IsVisible = true;
                    this.btnAddDictionary1.IsVisible = true;
                    AnnimationIn();
                }

                this.grdHeader.IsVisible = true;
                // The header names the chosen type rather than the category. For example, typeName
                // "Doors" with 2 rows gives: 2 records of "Doors".
                this.lblHeader.Text = sectionItems.Count().ToString() + " records of \"" + typeName + "\"";
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Method for bind section in sections dropdown
        /// </summary>
        /// <param name="roomName">roomname for get section</param>
        public void BindSections(string roomName)
        {
            try
            {
                // The section rows are kept in the this.sectionItems field, not a local, so they
                // stay available after binding. The new list is replaced at once by the service
                // result.
                this.sectionItems = new List<sectionitems>();
                this.sectionItems = disctionaryService.GetSectionsByRoomName(roomName);
                // Only a room with sections shows the section frame. A null result throws in
                // Count() and is caught below.
                if (sectionItems.Count() > 0)
                {
                    this.frmSection.IsVisible = true;
                    // Only the SectionName of each row goes to the picker, in service order and
                    // without removing duplicates. For example, two rows named "Walls" show as two
                    // entries.
                    this.drpSection.ItemsSource = (from x in this.sectionItems select x.SectionName).ToList();
                    this.lblSection.Text = "Select Section";
                }
                else
                {
                    // With no sections the picker source is cleared, so sections from the
                    // previously chosen room cannot be picked.
                    this.frmSection.IsVisible = false;
                    this.drpSection.ItemsSource = null;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
    }
}
