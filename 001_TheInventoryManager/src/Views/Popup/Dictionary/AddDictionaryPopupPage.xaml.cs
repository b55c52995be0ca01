/*
 * Shows a popup with one text entry, plus a sub-text entry for inspection items, to add or edit a
 * single entry in one of several dictionary lists chosen by an exact category name string. A
 * constructor records the category, the record id and any extra context; an id above zero means
 * edit, anything else means add. In edit mode, OnAppearing loads the existing record through
 * DictionaryService, copies its text into the entry and keeps the loaded object so the save can
 * reuse its key. The save button or the entry's Completed event rejects blank text, then routes by
 * category to a Save method that checks for duplicates, updates or inserts, closes the popup and
 * raises isRefresh. Speech buttons append recognized text to either entry.
 */
using Rg.Plugins.Popup.Services;
using System;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.Speak;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.Dictionary
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddDictionaryPopupPage : Rg.Plugins.Popup.Pages.PopupPage, IDisposable
    {
        /// <summary>
        /// Created in every constructor, and every load and save goes through this instance.
        /// </summary>
        DictionaryService dictionaryService;
        string categoryName;
        /// <summary>
        /// Record key; a value above zero selects edit mode for the title, for the loading in
        /// OnAppearing and for the update-or-insert choice in every Save method.
        /// </summary>
        int id;
        /// <summary>
        /// Per-category records; OnAppearing replaces one with the loaded record, and the matching
        /// Save method copies its key into the new object it sends, so in add mode the key comes
        /// from whatever object the constructor created.
        /// </summary>
        colour colour;
        conditions conditions;
        socitems socItem;
        sectionitems sectionItem;
        extent extent;
        notes note;
        BasicDictionary basicDictionary;
        InspectionItemDictionary inspeItemDictionary;
        InspectionNotesDictionary inspectionNotesDictionary;
        /// <summary>
        /// Raised after a successful save and by either close control, right after ClosePopup, so
        /// the page that opened the popup can reload its list.
        /// </summary>
        public event EventHandler isRefresh;
        /// <summary>
        /// Passed to GetSocItemsById and stored on saved SOC records; the value "1" also turns on
        /// upper-case input and storage.
        /// </summary>
        string socType;
        /// <summary>
        /// Context for the Items category, set only by the five-argument constructor and handed to
        /// SaveItems when saving.
        /// </summary>
        string roomName;
        string sectionName;
        string typeName;
        /// <summary>
        /// Inspection category that scopes loading and saving of inspection items and comments; set
        /// only by the overload taking an int category id.
        /// </summary>
        int categoryId;


        /// <summary>
        /// Overload for the single-text categories; it pre-creates an empty record of each of those
        /// types, and the add path later reads the key from that record.
        /// </summary>
        public AddDictionaryPopupPage(string categoryName, int id)
        {
            InitializeComponent();
            this.categoryName = categoryName;
            this.id = id;
            dictionaryService = new DictionaryService();
            colour = new colour();
            conditions = new conditions();
            socItem = new socitems();
            extent = new extent();
            note = new notes();
            basicDictionary = new BasicDictionary();
            // Edit versus add title, e.g. category "Colours" with id 5 shows "Edit Colours" and
            // with id 0 shows "Add Colours".
            if (this.id > 0)
            {
                lblTitle.Text = "Edit " + this.categoryName;
            }
            else
            {
                lblTitle.Text = "Add " + this.categoryName;
            }
        }

        /// <summary>
        /// Overload for SOC Items and SOC Comments; it creates only the SOC record and keeps the
        /// SOC type for both loading and saving.
        /// </summary>
        public AddDictionaryPopupPage(string categoryName, int id, string socType)
        {
            InitializeComponent();
            this.categoryName = categoryName;
            this.id = id;
            dictionaryService = new DictionaryService();
            socItem = new socitems();
            this.socType = socType;
            if (this.id > 0)
            {
                lblTitle.Text = "Edit " + this.categoryName;
            }
            else
            {
                lblTitle.Text = "Add " + this.categoryName;
            }
            // For SOC type "1" the keyboard capitalizes every character, which matches the
            // upper-casing SavesocItem applies to that type on save.
            if(this.socType == "1")
            {
                txtNotes.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter | KeyboardFlags.Suggestions);

            }
        }

        /// <summary>
        /// Overload for the Items category; the room, section and type names it keeps are passed to
        /// SaveItems, which uses them to build the stored record.
        /// </summary>
        public AddDictionaryPopupPage(string categoryName, int id, string roomName, string sectionName, string typeName)
        {
            InitializeComponent();
            this.categoryName = categoryName;
            this.id = id;
            this.roomName = roomName;
            this.sectionName =sectionName;
            this.typeName = typeName;
            sectionItem = new sectionitems();
            dictionaryService = new DictionaryService();
            inspeItemDictionary = new InspectionItemDictionary();
            if (this.id > 0)
            {
                lblTitle.Text = "Edit " + this.categoryName;
            }
            else
            {
                lblTitle.Text = "Add " + this.categoryName;
            }
        }
        /// <summary>
        /// Overload for the inspection categories; categoryId scopes both lookup and save of
        /// inspection items and inspection comments.
        /// </summary>
        public AddDictionaryPopupPage(string categoryName, int id, int categoryId)
        {
            InitializeComponent();
            this.categoryName = categoryName;
            this.id = id;
            this.categoryId = categoryId;
            if (this.id > 0)
            {
                lblTitle.Text = "Edit " + this.categoryName;
            }
            else
            {
                lblTitle.Text = "Add " + this.categoryName;
            }
            dictionaryService = new DictionaryService();
            inspeItemDictionary = new InspectionItemDictionary();
            inspectionNotesDictionary = new InspectionNotesDictionary();
        }

        /// <summary>
        /// Fills the form on display: shows the sub-text row only for inspection items, then in
        /// edit mode loads the record for the current category and copies its text into the entry.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The sub-text entry belongs to inspection items only; every other category hides it.
            if(categoryName== "Inspection Items")
            {
                slSubText.IsVisible = true;
            }
            else
            {
                slSubText.IsVisible = false;
            }
            // Only edit mode loads data; in add mode the entry starts empty and the constructor's
            // objects stay in place.
            if (id > 0)
            {
                if (categoryName == "Colours")
                {
                    colour colours = dictionaryService.GetColorById(id);
                    // A null result leaves the entry empty and keeps the object the constructor
                    // created, so a later save sends that object's key.
                    if (colours != null)
                    {
                        colour = colours;
                        txtNotes.Text = colour.Colour;
                    }
                }
                else if (categoryName == "Conditions")
                {
                    conditions condition = dictionaryService.GetConditionById(id);
                    if (condition != null)
                    {
                        conditions = condition;
                        txtNotes.Text = conditions.Condition;
                    }
                }
                else if (categoryName == "SOC Items" || categoryName == "SOC Comments")
                {
                    // SOC text is capped at 200 characters while editing, the same limit
                    // SavesocItem enforces on save.
                    txtNotes.MaxLength = 200;
                    socitems socitem = dictionaryService.GetSocItemsById(id, socType);
                    if (socitem != null)
                    {
                        socItem = socitem;
                        txtNotes.Text = socItem.SOCitem;
                    }
                }
                else if (categoryName == "Extent of Damage")
                {
                    extent extents = dictionaryService.GetExtentById(id);
                    if (extents != null)
                    {
                        extent = extents;
                        txtNotes.Text = extent.Extent;
                    }
                }
                else if (categoryName == "Items")
                {
                    sectionitems sectionitems = dictionaryService.GetSectionItemsById(id);
                    if (sectionitems != null)
                    {
                        sectionItem = sectionitems;
                        txtNotes.Text = sectionItem.ItemName;
                    }
                }
                else if (categoryName == "Comments")
                {
                    notes notes = dictionaryService.GetCommentById(id);
                    if (notes != null)
                    {
                        note = notes;
                        txtNotes.Text = note.NoteText;
                    }
                }
                else if (categoryName == "Cleaning Schedule")
                {
                    // The second argument selects the basic dictionary list; each category uses
                    // the same code here and in btnSave_Clicked (0, 1, 3 and 4), so the two places
                    // must change together.
                    BasicDictionary basicDictionary = dictionaryService.GetBasicDiscById(id,0);
                    if (basicDictionary != null)
                    {
                        this.basicDictionary = basicDictionary;
                        txtNotes.Text = this.basicDictionary.DictionaryText;
                    }
                }
                else if (categoryName == "Maintenance")
                {
                    BasicDictionary basicDictionary = dictionaryService.GetBasicDiscById(id, 1);
                    if (basicDictionary != null)
                    {
                        this.basicDictionary = basicDictionary;
                        txtNotes.Text = this.basicDictionary.DictionaryText;
                    }
                }
                else if (categoryName == "Fitness for Human Habitation")
                {
                    BasicDictionary basicDictionary = dictionaryService.GetBasicDiscById(id, 3);
                    if (basicDictionary != null)
                    {
                        this.basicDictionary = basicDictionary;
                        txtNotes.Text = this.basicDictionary.DictionaryText;
                    }
                }
                else if (categoryName == "HHSRS Checklist")
                {
                    BasicDictionary basicDictionary = dictionaryService.GetBasicDiscById(id, 4);
                    if (basicDictionary != null)
                    {
                        this.basicDictionary = basicDictionary;
                        txtNotes.Text = this.basicDictionary.DictionaryText;
                    }
                }
                else if (categoryName == "Inspection Items")
                {
                    // The lookup is scoped by categoryId, and both the item name and its sub-text
                    // are shown for editing.
                    InspectionItemDictionary inspectionItemDictionary = dictionaryService.GetInspItemsDictById(id, categoryId);
                    if (inspectionItemDictionary != null)
                    {
                        inspeItemDictionary = inspectionItemDictionary;
                        txtNotes.Text = inspeItemDictionary.ItemName;
                        txtSubText.Text = inspeItemDictionary.SubText;
                    }
                }
                else if (categoryName == "Inspection Comments")
                {
                    InspectionNotesDictionary inspectionNotesDictionaries = dictionaryService.GetInspNoteDictById(id, categoryId);
                    if (inspectionNotesDictionaries != null)
                    {
                        inspectionNotesDictionary = inspectionNotesDictionaries;
                        txtNotes.Text = inspectionNotesDictionary.InspectionNote;
                    }
                }
            }
        }

        /// <summary>
        /// Snaps the content to zero scale instantly, then grows it back to full size over 500 ms
        /// with a bounce easing; no code in this class calls it.
        /// </summary>
        public async void AnimationIn()
        {
            await Content.ScaleTo(0, length: 0, easing: Easing.Linear);
            await Content.ScaleTo(1, length: 500, easing: Easing.BounceOut);
        }

        /// <summary>
        /// Sets the pattern the other Save methods follow: reject text that already exists, build a
        /// new record with trimmed text and the loaded key, update when id is above zero or insert
        /// otherwise, and on success close the popup, notify the opener and confirm. A false result
        /// from the service leaves the popup open without any message.
        /// </summary>
        public void SaveColour()
        {
            try
            {
                if(dictionaryService.isExistColour(txtNotes.Text))
                {
                    Common.DisplayInfoTopMessage(ResourceMessage.itemExist);
                    return;
                }
                var colours = new colour()
                {
                    Colour = txtNotes.Text.Trim(),
                    c_id = colour.c_id
                };

                bool isSaved = false;
                if (id > 0)
                {
                    isSaved = dictionaryService.updateColor(colours);
                }
                else
                {
                    isSaved = dictionaryService.SaveColour(colours);
                }
                if (isSaved)
                {
                    PopupService.ClosePopup();
                    isRefresh(this, EventArgs.Empty);
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved);
                }
            }
            catch (Exception e)
            {
                // Any exception is written to the log file with its full details, and the user
                // sees only its message; the popup stays open.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        /// <summary>
        /// Same flow as SaveColour, applied to conditions and keyed by the loaded condition's c_id.
        /// </summary>
        public void SaveConditions()
        {
            try
            {
                if (dictionaryService.isExistCondition(txtNotes.Text))
                {
                    Common.DisplayInfoTopMessage(ResourceMessage.itemExist);
                    return;
                }
                var conditionss = new conditions()
                {
                    Condition = txtNotes.Text.Trim(),
                    c_id = conditions.c_id
                };

                bool isSaved = false;
                if (id > 0)
                {
                    isSaved = dictionaryService.updateConditions(conditionss);
                }
                else
                {
                    isSaved = dictionaryService.SaveCondition(conditionss);
                }
                if (isSaved)
                {
                    PopupService.ClosePopup();
                    isRefresh(this, EventArgs.Empty);
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved);
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        /// <summary>
        /// Same flow as SaveColour, plus a length limit and casing that depends on the SOC type;
        /// the type and the loaded SOCitemID are carried into the saved record.
        /// </summary>
        public void SavesocItem()
        {
            try
            {
                // Text of 200 characters passes and 201 is refused with a length message before
                // any service call is made.
                if (txtNotes.Text.Length > 200 )
                {
                    Common.DisplayInfoTopMessage(ResourceMessage.str20Length);
                    return;
                }
                if (dictionaryService.isSocItems(txtNotes.Text))
                {
                    Common.DisplayInfoTopMessage(ResourceMessage.itemExist);
                    return;
                }
                var socItems = new socitems()
                {
                    SOCtype = socType,
                    SOCitemID = this.socItem.SOCitemID
                };
                // SOC type "1" is stored in upper case, so "damp patch" is saved as "DAMP PATCH";
                // other types keep the casing that was typed, trimmed.
                if(socType == "1")
                {
                    socItems.SOCitem = txtNotes.Text.ToUpper().Trim();
                }
                else
                {
                    socItems.SOCitem = txtNotes.Text.Trim();
                }
                bool isSaved = false;
                if (id > 0)
                {
                    isSaved = dictionaryService.updateSocItems(socItems);
                }
                else
                {
                    isSaved = dictionaryService.SavesocItems(socItems);
                }
                if (isSaved)
                {
                    PopupService.ClosePopup();
                    isRefresh(this, EventArgs.Empty);
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved);
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        /// <summary>
        /// Saves a section item; the duplicate check is scoped by typeName, and the record key
        /// comes from this.id rather than from a loaded record.
        /// </summary>
        public void SaveItems(string roomName, string sectionName, string typeName)
        {
            try
            {
                // Starts as the given room name and is replaced by a section code only when the
                // room is "All Rooms".
                var roomNted = roomName;
                if (dictionaryService.isExistSectionItems(txtNotes.Text,typeName))
                {
                    Common.DisplayInfoTopMessage(ResourceMessage.itemExist);
                    return;
                }
                // For "All Rooms" the section name maps to a code string, e.g. section "Decor"
                // stores RoomName "2"; a section that is not listed keeps "All Rooms", and any
                // other room is stored unchanged.
                if (roomName == "All Rooms")
                {
                    if (sectionName == "Doors / Windows")
                    {
                        roomNted = "1";
                    }
                    else if (sectionName == "Decor")
                    {
                        roomNted = "2";
                    }
                    else if (sectionName == "Fixtures / Fittings")
                    {
                        roomNted = "3";
                    }
                    else if (sectionName == "Furniture / Items")
                    {
                        roomNted = "4";
                    }
                    else if (sectionName == "Other")
                    {
                        roomNted = "5";
                    }
                    
                }
                var sectionitems = new sectionitems()
                {
                    s_id = this.id,
                    RoomName = roomNted,
                    SectionName = sectionName,
                    ItemName = txtNotes.Text.Trim(),
                    TypeName = typeName
                    
                };

                bool isSaved = false;
                if (id > 0)
                {
                    isSaved = dictionaryService.updateSectionItems(sectionitems);
                }
                else
                {
                    isSaved = dictionaryService.SaveSectionItems(sectionitems);
                }
                if (isSaved)
                {
                    PopupService.ClosePopup();
                    isRefresh(this, EventArgs.Empty);
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved);
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        /// <summary>
        /// Same flow as SaveColour, applied to extent-of-damage entries and keyed by the loaded
        /// e_id.
        /// </summary>
        public void SaveExtent()
        {
            try
            {
                if (dictionaryService.isExistExtent(txtNotes.Text ))
                {
                    Common.DisplayInfoTopMessage(ResourceMessage.itemExist);
                    return;
                }
                var extents = new extent()
                {
                    Extent = txtNotes.Text.Trim(),
                    e_id = this.extent.e_id
                };

                bool isSaved = false;
                if (id > 0)
                {
                    isSaved = dictionaryService.updateExtent(extents);
                }
                else
                {
                    isSaved = dictionaryService.SaveExtent(extents);
                }
                if (isSaved)
                {
                    PopupService.ClosePopup();
                    isRefresh(this, EventArgs.Empty);
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved);
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        /// <summary>
        /// Same flow as SaveColour, applied to comments and keyed by the loaded NoteID.
        /// </summary>
        public void SaveComment()
        {
            try
            {
                if (dictionaryService.isExistComments(txtNotes.Text))
                {
                    Common.DisplayInfoTopMessage(ResourceMessage.itemExist);
                    return;
                }
                var notesd = new notes()
                {
                    NoteText = txtNotes.Text.Trim(),
                    NoteID = note.NoteID
                };

                bool isSaved = false;
                if (id > 0)
                {
                    isSaved = dictionaryService.updateComment(notesd);
                }
                else
                {
                    isSaved = dictionaryService.SaveComment(notesd);
                }
                if (isSaved)
                {
                    PopupService.ClosePopup();
                    isRefresh(this, EventArgs.Empty);
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved);
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        /// <summary>
        /// Saves to the basic dictionary list chosen by type; the duplicate check is scoped to that
        /// type, so the same text may exist in other lists.
        /// </summary>
        public void SaveBasicDictionary(int type)
        {
            try
            {
                if (dictionaryService.isExistBasicDictionary(txtNotes.Text,type))
                {
                    Common.DisplayInfoTopMessage(ResourceMessage.itemExist);
                    return;
                }
                var basicDictionaries = new BasicDictionary()
                {
                    DictionaryText = txtNotes.Text.Trim(),
                    BasicDictionaryID= this.basicDictionary.BasicDictionaryID,
                    DictionaryType = type
                };

                bool isSaved = false;
                if (id > 0)
                {
                    isSaved = dictionaryService.updateBasicDict(basicDictionaries);
                }
                else
                {
                    isSaved = dictionaryService.SaveBasicDisc(basicDictionaries);
                }
                if (isSaved)
                {
                    PopupService.ClosePopup();
                    isRefresh(this, EventArgs.Empty);
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved);
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        /// <summary>
        /// Stores the item name and sub-text under categoryId, turning a null sub-text into an
        /// empty string; it goes straight to update or insert without the duplicate lookup that the
        /// other Save methods make.
        /// </summary>
        public void SaveInspitemDictionary()
        {
            try
            {
                var InspItemDictionaries = new InspectionItemDictionary()
                {
                    ItemName = txtNotes.Text.Trim(),
                    SubText=txtSubText.Text!= null? txtSubText.Text: string.Empty,
                    InspectionItemDictionaryID = this.inspeItemDictionary.InspectionItemDictionaryID,
                    InspectionCategoryID=categoryId
                };

                bool isSaved = false;
                if (id > 0)
                {
                    isSaved = dictionaryService.updateInspItemDisc(InspItemDictionaries);
                }
                else
                {
                    isSaved = dictionaryService.SaveInspItemDisc(InspItemDictionaries);
                }
                if (isSaved)
                {
                    PopupService.ClosePopup();
                    isRefresh(this, EventArgs.Empty);
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved);
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        /// <summary>
        /// The duplicate check receives only the note text, while the saved record also carries
        /// categoryId and the loaded key.
        /// </summary>
        public void SaveInspNoteDictionary()
        {
            try
            {
                if (dictionaryService.isExistInspNoteDictionary(txtNotes.Text))
                {
                    Common.DisplayInfoTopMessage(ResourceMessage.itemExist);
                    return;
                }

                var InspNoteDictionaries = new InspectionNotesDictionary()
                {
                    InspectionNote = txtNotes.Text != null ? txtNotes.Text : string.Empty,
                    InspectionNotesDictionaryID = this.inspectionNotesDictionary.InspectionNotesDictionaryID,
                    InspectionCategoryID = categoryId
                };

                bool isSaved = false;
                if (id > 0)
                {
                    isSaved = dictionaryService.updateInspNoteDisc(InspNoteDictionaries);
                }
                else
                {
                    isSaved = dictionaryService.SaveInspNoteDisc(InspNoteDictionaries);
                }
                if (isSaved)
                {
                    PopupService.ClosePopup();
                    isRefresh(this, EventArgs.Empty);
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved);
                }
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }
        /// <summary>
        /// Returning false keeps the popup open when the dimmed background is tapped, so only the
        /// close controls, the back button or a save dismiss it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
        /// <summary>
        /// Leaves the hardware back button to the base popup behaviour.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Plays a short pulse on the button, then closes and raises isRefresh even though nothing
        /// was saved, so the opener reloads in either case.
        /// </summary>
        private async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);
                PopupService.ClosePopup();
                isRefresh(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Closes without the animation and raises isRefresh in the same way as the close button.
        /// </summary>
        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
                isRefresh(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Plays a pulse animation, validates the entry, then routes to the Save method for the
        /// current category.
        /// </summary>
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.Linear);
                // Null, empty and whitespace-only text is rejected; text such as "   " is cleared
                // before the required-name message appears.
                if (string.IsNullOrEmpty(txtNotes.Text) || string.IsNullOrWhiteSpace(txtNotes.Text))
                {
                    txtNotes.Text = string.Empty;
                    Common.DisplayTopErrorMessage(ResourceMessage.requireditemName);
                    return;
                }
                // Routing uses exact category names; a name with no branch here ends the handler
                // without saving and without a message.
                if (categoryName == "Colours")
                {
                   this.SaveColour();
                }
                else if (categoryName == "Conditions")
                {
                    this.SaveConditions();
                }
                else if (categoryName == "SOC Items")
                {
                    this.SavesocItem();
                }
                else if (categoryName == "SOC Comments")
                {
                    this.SavesocItem();
                }
                else if (categoryName == "Items")
                {
                    // Items saves with the context captured by the five-argument constructor, not
                    // with values read from the form.
                    this.SaveItems(roomName,sectionName,typeName);
                }
                else if (categoryName == "Extent of Damage")
                {
                    this.SaveExtent();
                }
                else if (categoryName == "Comments")
                {
                    this.SaveComment();
                }
                else if (categoryName == "Cleaning Schedule")
                {
                    this.SaveBasicDictionary(0);
                }
                else if (categoryName == "Maintenance")
                {
                    this.SaveBasicDictionary(1);
                }
                else if (categoryName == "Fitness for Human Habitation")
                {
                    this.SaveBasicDictionary(3);
                }
                else if (categoryName == "HHSRS Checklist")
                {
                    this.SaveBasicDictionary(4);
                }
                else if (categoryName == "Inspection Items")
                {
                    this.SaveInspitemDictionary();
                }
                else if (categoryName == "Inspection Comments")
                {
                    this.SaveInspNoteDictionary();
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Saves when the entry's return key completes input, using the same Save methods as the
        /// save button.
        /// </summary>
        private void TxtNotes_Completed(object sender, EventArgs e)
        {
            try
            {
                // Unlike the save button, this path leaves blank text in place and shows the
                // general error message rather than the top one.
                if (string.IsNullOrEmpty(txtNotes.Text) || string.IsNullOrWhiteSpace(txtNotes.Text))
                {
                    Common.DisplayErrorMessage(ResourceMessage.requireditemName);
                    return;
                }
                // This list has no branch for "Fitness for Human Habitation" or "HHSRS Checklist",
                // so completing the entry in those categories saves nothing.
                if (categoryName == "Colours")
                {
                    this.SaveColour();
                }
                else if (categoryName == "Conditions")
                {
                    this.SaveConditions();
                }
                else if (categoryName == "SOC Items")
                {
                    this.SavesocItem();
                }
                else if (categoryName == "SOC Comments")
                {
                    this.SavesocItem();
                }
                else if (categoryName == "Items")
                {
                    this.SaveItems(roomName,sectionName,typeName);
                }
                else if (categoryName == "Extent of Damage")
                {
                    this.SaveExtent();
                }
                else if (categoryName == "Comments")
                {
                    this.SaveComment();
                }
                else if (categoryName == "Cleaning Schedule")
                {
                    this.SaveBasicDictionary(0);
                }
                else if (categoryName == "Maintenance")
                {
                    this.SaveBasicDictionary(1);
                }
                else if (categoryName == "Inspection Items")
                {
                    this.SaveInspitemDictionary();
                }
                else if (categoryName == "Inspection Comments")
                {
                    this.SaveInspNoteDictionary();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Appends dictated words to the main entry, recognizing speech in place on non-iOS devices
        /// and through a separate speech popup on iOS.
        /// </summary>
        private async void btnSpeech_Clicked(object sender, EventArgs e)
        {
            try
            {
                var speechText = string.Empty;
                await btnSpeech.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeech.ScaleTo(1, 100, Easing.Linear);
                // Non-iOS platforms use the platform speech service directly; iOS takes the popup
                // route in the else branch.
                if (Device.OS != TargetPlatform.iOS)
                {
                    // Waits for the platform implementation of ISpeechRecognition to return the
                    // recognized text.
                    var speech = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    // Existing text "Red" plus recognized "door" gives "Red door"; a blank or
                    // whitespace-only entry is replaced by the recognized text.
                    if (!string.IsNullOrEmpty(txtNotes.Text) && !string.IsNullOrWhiteSpace(txtNotes.Text))
                    {
                        txtNotes.Text += " "+ speech;
                    }
                    else
                    {
                        txtNotes.Text = speech;
                    }
                }
                else
                {
                   
                    var speakPopupPage = new SpeakPopupPage();
                    // PushAsync is not awaited, so the handler is attached right after the push
                    // starts; SpeakPopupPage passes the recognized text as the event's sender.
                    PopupNavigation.PushAsync(speakPopupPage, true);
                    speakPopupPage.isRefresh += (s, e1) =>
                    {
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtNotes.Text) && !string.IsNullOrWhiteSpace(txtNotes.Text))
                        {
                            txtNotes.Text += " " + speechText;
                        }
                        else
                        {
                            txtNotes.Text = speechText;
                        }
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
        /// Same flow as btnSpeech_Clicked, but the dictated text goes into the sub-text entry used
        /// by inspection items.
        /// </summary>
        private async void btnSpeechComment_Clicked(object sender, EventArgs e)
        {
            try
            {
                var speechText = string.Empty;
                await btnSpeechComment.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeechComment.ScaleTo(1, 100, Easing.Linear);
                if (Device.OS != TargetPlatform.iOS)
                {
                    // Waits for the platform implementation of ISpeechRecognition to return the
                    // recognized text.
                    var speech = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    // Existing sub-text gets the recognized text appended after a single space; a
                    // blank or whitespace-only sub-text is replaced by it.
                    if (!string.IsNullOrEmpty(txtSubText.Text) && !string.IsNullOrWhiteSpace(txtSubText.Text))
                    {
                        txtSubText.Text += " " + speech;
                    }
                    else
                    {
                        txtSubText.Text = speech;
                    }
                }
                else
                {

                    var speakPopupPage = new SpeakPopupPage();
                    // As in btnSpeech_Clicked, the handler is attached after the unawaited push
                    // and reads the recognized text from the sender.
                    PopupNavigation.PushAsync(speakPopupPage, true);
                    speakPopupPage.isRefresh += (s, e1) =>
                    {
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtSubText.Text) && !string.IsNullOrWhiteSpace(txtSubText.Text))
                        {
                            txtSubText.Text += " " + speechText;
                        }
                        else
                        {
                            txtSubText.Text = speechText;
                        }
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
        /// Disposing releases nothing held by this page; it only forces a blocking full garbage
        /// collection across all generations.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

    }
}
