/*
 * Shows a list of dictionary entries on a page built entirely in code, and filters it with four
 * pickers: category, room, section and type. When a picker selection changes, its handler updates
 * the labels and colours, resets the other pickers to their first entry and then reloads through
 * GetDictionaryDataForSelection. That method reads the current selection and passes it to
 * GetDictionaryData, which maps section, type and category to a JSON file name. GetJsonFile reads
 * that file, and GetDictionaryData binds the parsed entries from the shared DictionaryModelView to
 * the ListView. Tapping a row that is not of type "Image" opens AddEditDictionaryPage for that
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Constants;
using TheInventoryManager.Helpers;
using TheInventoryManager.Models;
using TheInventoryManager.ModelViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using TheInventoryManager.Extention;
using Xamarin.Essentials;

namespace TheInventoryManager.Views.Dictionary
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DictionaryPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Starts out as DictionaryModelViewManager. The DictionaryModelView property falls back to
        /// the same value whenever this field is null.
        /// </summary>
        DictionaryModelView dictionaryModelView = DictionaryModelView.DictionaryModelViewManager;

        /// <summary>
        /// iOS uses this single family name for every Helvetica weight. Android uses the name that
        /// each caller passes to HelveticaFont.
        /// </summary>
        const string FontFamilyIOS = "HelveticaNeue MediumCond";
        /// <summary>
        /// UWP font reference in "asset path#family name" form, resolved by HelveticaFont.
        /// </summary>
        const string FontFamilyUWP = "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";
        /// <summary>
        /// Fill colour of the outer frames. It shows as a one-unit border around the white inner
        /// frames.
        /// </summary>
        static readonly Color FrameBorderColor = Color.FromRgb(0, 74, 151);

        Label lblTitle;
        StackLayout btnAddDictionary;
        Grid grdNavigationBar;
        Label lblTitlebarText;
        StackLayout btnAddDictionary1;
        Label lblSelectCategory;
        ExtRoundPicker drpSelectCategory;
        Frame frmRooms;
        Label lblRooms;
        ExtRoundPicker drpRooms;
        Frame frmSection;
        ExtRoundPicker drpSection;
        Label lblSection;
        Frame frmType;
        ExtRoundPicker drpType;
        Label lblType;
        Grid grdHeader;
        Label lblHeader;
        ListView flvDictionarys;
        Label lblNoRecords;
        Image btnAddDictionary11;
        /// <summary>
        /// True only while a picker handler assigns SelectedIndex to the other pickers. The picker
        /// handlers return at once while it is set, so those programmatic changes do not start
        /// their own reloads.
        /// </summary>
        bool isCascadingSelection;

        /// <summary>
        /// InitializeComponent is the code-built layout method defined in this class. Every control
        /// field is null until it has run.
        /// </summary>
        public DictionaryPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If the backing field is ever null, the getter reassigns it from
        /// DictionaryModelViewManager, so callers never get null from here. The setter raises
        /// PropertyChanged under this property's name, because BindableObject.OnPropertyChanged
        /// takes the caller's member name.
        /// </summary>
        public DictionaryModelView DictionaryModelView
        {
            get
            {
                if (dictionaryModelView == null)
                {
                    dictionaryModelView = DictionaryModelView.DictionaryModelViewManager;
                } 

                return dictionaryModelView;
            }
            set
            {
                dictionaryModelView = value;
                OnPropertyChanged();

            }
        }

        /// <summary>
        /// Reloads the list on each appearance with whatever filter the pickers still hold. A
        /// picker with no selection (index -1) contributes 0 or "", the same defaults
        /// GetDictionaryData uses. base.OnAppearing runs only after the await has finished.
        /// </summary>
        protected async  override void OnAppearing()
        {
            var roomID = 0; var sectionID = 0; string type = ""; string category = "";
            if (drpRooms.SelectedIndex != -1)
            {
                // Room and section IDs come from the view model's SelectedRoom and
                // SelectedSection, not from the picker items. Type and category are the picker's
                // displayed text.
                roomID = DictionaryModelView.SelectedRoom.RoomId;
            }
            if (drpSection.SelectedIndex != -1)
            {
                sectionID = DictionaryModelView.SelectedSection.IPSectionId;
            }
            if (drpType.SelectedIndex != -1)
            {
                type = drpType.SelectedItem.ToString();
            }
            if (drpSelectCategory.SelectedIndex != -1)
            {
                category = drpSelectCategory.SelectedItem.ToString();
            }

            await GetDictionaryData(roomID, sectionID, type,category);
            base.OnAppearing();
        }

        #region  UI Events

        void btnBack_Clicked(object sender, EventArgs e)
        {
            // Only the hidden custom navigation bar's back area is wired to this handler.
            Navigation.PopAsync(true);
        }

        void btnCategory_Clicked(object sender, System.EventArgs e)
        {
           // Tapping the category row only toggles the picker's visibility. The reload happens in
           // drpSelectCategory_SelectedIndexChanged.
           drpSelectCategory.IsVisible = !drpSelectCategory.IsVisible;
        }

        /// <summary>
        /// Hides the room frame and toggles the room picker's visibility, then reloads with all
        /// default arguments. That reload ignores the current picker selection.
        /// </summary>
        async void btnRoom_Clicked(object sender, EventArgs e)
        {
            frmRooms.IsVisible = false;
            drpRooms.IsVisible = !drpRooms.IsVisible;
            await GetDictionaryData();
        }

        async void btnSection_Clicked(object sender, EventArgs e)
        {
            frmSection.IsVisible = false;
            drpSection.IsVisible = !drpSection.IsVisible;
            await GetDictionaryData();
        }

        async void btnType_Clicked(object sender, EventArgs e)
        {
            frmType.IsVisible = false;
            drpType.IsVisible = !drpType.IsVisible;
            await GetDictionaryData();
        }

       async void btnAddDictionary_Clicked(object sender, EventArgs e)
        {
            // Adding requires a selected property in AppGlobalManager. Without one, only an alert
            // is shown and no page is pushed.
            if (AppGlobalManager.SelectedPropertyMaster != null)
            {
                // Both values are set before the push, so they are already in place when
                // AddEditDictionaryPage is constructed.
                App.IsAddNewEditDictionary = true;
                DictionaryModelView.SelectedDictionary = null;

                await Navigation.PushAsync(new AddEditDictionaryPage());
            }
            else
            {
                await DisplayAlert("Alert", "Please select property from list view.", R.Strings.Ok);
            }
        }
       
     #endregion
        #region  Picker Events
        /// <summary>
        /// Handles user selection of a room. It returns immediately when the change comes from
        /// another picker's cascading reset.
        /// </summary>
        async void drpRooms_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isCascadingSelection) return;
            // Colours default to PickerColorClear and switch to PickerColor only when a room is
            // selected (index above -1). The same colours are then applied to the section and type
            // pickers as well.
            var textColor = Config.PickerColorClear;
            var placeholderColor = Config.PickerColorClear;
            Image image = new Image();
            if (drpRooms.SelectedIndex > -1)
            {
                textColor = Config.PickerColor;
                placeholderColor = Config.PickerColor;
                image = Config.IconImageActive;
            }

            drpRooms.TitleColor = placeholderColor;
            drpRooms.TextColor = textColor;
            drpRooms.Image = "icondropdown2";

            // After a choice, the picker and its frame are hidden, and the label shows the chosen
            // text. SelectedItem is read without an index check, so it assumes a real selection at
            // this point.
            frmRooms.IsVisible = drpRooms.IsVisible = false;
            lblRooms.Text = drpRooms.SelectedItem.ToString();

            // Picking a room resets section and type to their first entries. Assigning
            // SelectedIndex here also raises those pickers' own SelectedIndexChanged handlers,
            // which return at once while isCascadingSelection is set.
            // Both pickers must hold at least one item, because their SelectedItem is read right
            // after.
            isCascadingSelection = true;
            drpSection.SelectedIndex = drpType.SelectedIndex = 0;
            isCascadingSelection = false;
            lblSection.Text = drpSection.SelectedItem.ToString();
            lblType.Text = drpType.SelectedItem.ToString();
            drpSection.TitleColor = placeholderColor;
            drpSection.TextColor = textColor;
            drpSection.Image = "icondropdown2";
            drpType.TitleColor = placeholderColor;
            drpType.TextColor = textColor;
            drpType.Image = "icondropdown2";

            await GetDictionaryDataForSelection();
        }

        /// <summary>
        /// Same flow as drpRooms_SelectedIndexChanged, with the roles swapped: choosing a section
        /// resets room and type to index 0. It needs both of those pickers to hold at least one
        /// item.
        /// </summary>
        async void drpSection_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isCascadingSelection) return;
            var textColor = Config.PickerColorClear;
            var placeholderColor = Config.PickerColorClear;
            Image image = new Image();
            if (drpSection.SelectedIndex > -1)
            {
                textColor = Config.PickerColor;
                placeholderColor = Config.PickerColor;
                image = Config.IconImageActive;
            }

            drpSection.TitleColor = placeholderColor;
            drpSection.TextColor = textColor;
            drpSection.Image = "icondropdown2";

            frmSection.IsVisible = drpSection.IsVisible = false;
            lblSection.Text = drpSection.SelectedItem.ToString();

            // The flag must be cleared again straight after the assignment. Otherwise the next
            // real user selection on room or type would be ignored.
            isCascadingSelection = true;
            drpRooms.SelectedIndex = drpType.SelectedIndex = 0;
            isCascadingSelection = false;
            lblRooms.Text = drpRooms.SelectedItem.ToString();
            lblType.Text = drpType.SelectedItem.ToString();
            drpRooms.TitleColor = placeholderColor;
            drpRooms.TextColor = textColor;
            drpRooms.Image = "icondropdown2";
            drpType.TitleColor = placeholderColor;
            drpType.TextColor = textColor;
            drpType.Image = "icondropdown2";

            await GetDictionaryDataForSelection();
        }

        /// <summary>
        /// Same flow again: choosing a type resets room and section to index 0 and restyles both
        /// pickers with this picker's colours before reloading.
        /// </summary>
        async void drpType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isCascadingSelection) return;
            var textColor = Config.PickerColorClear;
            var placeholderColor = Config.PickerColorClear;
            Image image = new Image();
            if (drpType.SelectedIndex > -1)
            {
                textColor = Config.PickerColor;
                placeholderColor = Config.PickerColor;
                image = Config.IconImageActive;
            }

            drpType.TitleColor = placeholderColor;
            drpType.TextColor = textColor;
            drpType.Image = "icondropdown2"; 

            frmType.IsVisible = drpType.IsVisible = false;
            lblType.Text = drpType.SelectedItem.ToString();

            // In drpRooms.SelectedIndex = drpSection.SelectedIndex = 0, the right-hand assignment
            // runs first, so the section handler fires before the room handler. Both return early
            // while the flag is set.
            isCascadingSelection = true;
            drpRooms.SelectedIndex = drpSection.SelectedIndex = 0;
            isCascadingSelection = false;
            lblRooms.Text = drpRooms.SelectedItem.ToString();
            lblSection.Text = drpSection.SelectedItem.ToString();
            drpRooms.TitleColor = placeholderColor;
            drpRooms.TextColor = textColor;
            drpRooms.Image = "icondropdown2";
            drpSection.TitleColor = placeholderColor;
            drpSection.TextColor = textColor;
            drpSection.Image = "icondropdown2";

            await GetDictionaryDataForSelection();
        }

        /// <summary>
        /// First binds the collection that the view model returns for the chosen category text. It
        /// then calls GetDictionaryData with its default arguments, which replaces ItemsSource only
        /// if one of its branches matches those defaults.
        /// </summary>
        async void drpSelectCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaryCollectionByPropertyId(selectedCategory: drpSelectCategory.SelectedItem.ToString());
            await GetDictionaryData();
        }
        
    #endregion
        #region  Flowlist Events
        /// <summary>
        /// Handles a row tap. A sender that is not a ListView, or an item that is not a
        /// Models.Dictionary, is ignored.
        /// </summary>
        async void flvDictionarys_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            var lstItems = sender as ListView;
            if (lstItems == null)
            {
                return;
            }
            /* Get Selected Dictionary  */
            var selectItem = (e.Item) as Models.Dictionary;

            if (selectItem != null)
            {
                // Clearing the selection lets the same row be tapped again later.
                lstItems.SelectedItem = null; //deselect
                // Entries whose Type is exactly "Image" open nothing. All others open the edit
                // page with the tapped entry.
                if(selectItem.Type != "Image")
                {
                    // The list is disabled while the page is being pushed, so a quick second tap
                    // cannot push a second copy. It is re-enabled once PushAsync completes, not
                    // when the pushed page closes.
                    lstItems.IsEnabled = false;
                    await Navigation.PushAsync(new AddEditDictionaryPage(selectItem, "AddEditDictionary"));
                    lstItems.IsEnabled = true;
                }
            }
        }
    #endregion

    #region  Private Methods

        /// <summary>
        /// Maps the filter to one dictionary JSON file through a single else-if chain. The Stairs,
        /// Hallways and Entrance section IDs are tested first, so every type-based branch below
        /// runs only when sectionID matches none of them. For example, sectionID equal to Stairs
        /// with type IP_ITEMS loads nothing, because Stairs only accepts an empty type. roomID is
        /// accepted but not read in this method.
        /// </summary>
        public async Task<bool> GetDictionaryData(int roomID = 0, int sectionID = 0, string type = "", string category = "")
        {
            #region SOC

                #region SOC/Stairs

                // Sections are matched by comparing sectionID with the GetHashCode value of each
                // IPSection constant.
                if (sectionID == Constants.ApplicationConstants.IPSection.Stairs.GetHashCode())
                {
                    if (type == "")
                    {
                        // In the SOC and comment groups, category chooses one of three folder
                        // families: public, regulated or BS recommended. Any other category falls
                        // through to default, and the list stays as it was.
                        switch (category)
                        {
                            case Constants.ApplicationConstants.Category.PUBLIC:
                                {
                                    // The file name is a folder-relative path without extension;
                                    // GetJsonFile appends the extension. Each branch follows the
                                    // same three steps: read the file, bind the parsed entries,
                                    // then call AddDictionaryItemIfNotExistInDB(false).
                                    string json = GetJsonFile("Public_Standing_SOC/SOC_Stairways_Standing");
                                    flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                    DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                                    }
                                break;

                            case ApplicationConstants.Category.REGULATED:
                                {
                                    string json = GetJsonFile("Regulated_Standing_SOC/SOC_Stairways_Standing");
                                    flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                    DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                                    }
                                break;

                            case ApplicationConstants.Category.BS_GUIDELINES:
                                {
                                    string json = GetJsonFile("BS_Recommended_SOC/SOC_Stairways_Standing");
                                    flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                    DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                                    }
                                break;

                            default: break;
                        }
                    }
                }

            #endregion

                #region SOC/Hallways
                else if (sectionID == Constants.ApplicationConstants.IPSection.Hallways.GetHashCode())
                {
                if (type == "")
                {
                    switch (category)
                    {
                            case Constants.ApplicationConstants.Category.PUBLIC:
                                {
                                    string json = GetJsonFile("Public_Standing_SOC/SOC_HallWays_Standing");
                                    flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                    DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                                }
                                break;

                            case ApplicationConstants.Category.REGULATED:
                                {
                                    string json = GetJsonFile("Regulated_Standing_SOC/SOC_HallWays_Standing");
                                    flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                    DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                                }
                                break;

                            case ApplicationConstants.Category.BS_GUIDELINES:
                                {
                                    string json = GetJsonFile("BS_Recommended_SOC/SOC_HallWays_Standing");
                                    flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                    DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                                }
                                break;

                            default: break;
                    }
                }
                }

            #endregion

                #region SOC/Entrance

                else if (sectionID == Constants.ApplicationConstants.IPSection.Entrance.GetHashCode())
                {
                    // Entrance is the only section that looks at type. IP_ITEMS loads the standing
                    // SOC file, IP_COMMENTS loads the SOC comments file, and any other type loads
                    // nothing.
                    if (type == Constants.ApplicationConstants.Category.IP_ITEMS)
                    {
                        switch (category)
                        {
                            case Constants.ApplicationConstants.Category.PUBLIC:
                                {
                                    string json = GetJsonFile("Public_Standing_SOC/SOC_Entrance_Standing");
                                    flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                    DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                                }
                                break;

                            case ApplicationConstants.Category.REGULATED:
                                {
                                    string json = GetJsonFile("Regulated_Standing_SOC/SOC_Entrance_Standing");
                                    flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                    DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                                }
                                break;

                            case ApplicationConstants.Category.BS_GUIDELINES:
                                {
                                    string json = GetJsonFile("BS_Recommended_SOC/SOC_Entrance_Standing");
                                    flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                    DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                                }
                                break;

                            default: break;
                        }
                    }

                    else if (type == Constants.ApplicationConstants.Category.IP_COMMENTS)
                    {
                        switch (category)
                        {
                            case ApplicationConstants.Category.PUBLIC:
                                {
                                    string json = GetJsonFile("Public_Standing_SOC_Comments/SOC_Comments_Entrance");
                                    flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                    DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                                }
                                break;

                            case ApplicationConstants.Category.REGULATED:
                                {
                                    string json = GetJsonFile("Regulated_Standing_SOC_Comments/SOC_Comments_Entrance");
                                    flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                    DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                                }
                                break;

                            case ApplicationConstants.Category.BS_GUIDELINES:
                                {
                                    string json = GetJsonFile("BS_Recommended_SOC_Comments/SOC_Comments_Entrance");
                                    flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                    DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                                }
                                break;

                            default: break;
                        }
                    }
                }

                #endregion

            #endregion

            #region SOC Commerts

                else if (type == Constants.ApplicationConstants.Category.SOC_COMMENTS)
                {
                    // Reached only when sectionID is not one of the three sections above. From
                    // here on, type alone picks the file group.
                    switch (category)
                    {
                        case ApplicationConstants.Category.PUBLIC:
                            {
                                string json = GetJsonFile("Public_Standing_SOC_Comments/SOC_Comments");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        case ApplicationConstants.Category.REGULATED:
                            {
                                string json = GetJsonFile("Regulated_Standing_SOC_Comments/SOC_Comments");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        case ApplicationConstants.Category.BS_GUIDELINES:
                            {
                                string json = GetJsonFile("BS_Recommended_SOC_Comments/SOC_Comments");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        default: break;
                    }
                }

            #endregion

            #region Comments

                else if (type == Constants.ApplicationConstants.Category.COMMENTS)
                {
                    switch (category)
                    {
                        case ApplicationConstants.Category.PUBLIC:
                            {
                                string json = GetJsonFile("Public_Standing_Comments/Comments");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        case ApplicationConstants.Category.REGULATED:
                            {
                                string json = GetJsonFile("Regulated_Standing_Comments/Comments");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        case ApplicationConstants.Category.BS_GUIDELINES:
                            {
                                string json = GetJsonFile("BS_Recommended_Comments/Comments");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        default: break;
                    }
                }

            #endregion

            #region Inspection Commerts

                else if (type == Constants.ApplicationConstants.Category.INSPECTION_COMMENTS)
                {
                    switch (category)
                    {
                        case ApplicationConstants.Category.PUBLIC:
                            {
                                string json = GetJsonFile("Public_Inspection_Comments/Inspection_Comments");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        case ApplicationConstants.Category.REGULATED:
                            {
                                string json = GetJsonFile("Regulated_Inspection_Comments/Inspection_Comments");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        case ApplicationConstants.Category.BS_GUIDELINES:
                            {
                                string json = GetJsonFile("BS_Recommended_Inspection_Comments/Inspection_Comments");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        default: break;
                    }
                }

            #endregion


            #region Cleaning Schedule

                else if (type == Constants.ApplicationConstants.Category.TENANTS_CLEANING_SCHEDULE)
                {
                    // From this group onward, only the PRIVATE category loads a file. PUBLIC,
                    // REGULATED and BS_GUIDELINES fall to default and leave the list unchanged.
                    switch (category)
                    {
                        case ApplicationConstants.Category.PRIVATE:
                            {
                                string json = GetJsonFile("Private_Cleaning_Schedule/Cleaning_Schedule");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        default: break;
                    }
                }
            #endregion

            #region Maintanance

                else if (type == Constants.ApplicationConstants.Category.MAINTENANCE)
                {
                    switch (category)
                    {
                        case ApplicationConstants.Category.PRIVATE:
                            {
                                string json = GetJsonFile("Private_Maintenance/Maintenance");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        default: break;
                    }
                }
            #endregion

            #region Fitness For Human Habitation

                else if (type == Constants.ApplicationConstants.Category.FITNESS_FOR_HUMAN_HABITAION)
                {
                    switch (category)
                    {
                        case ApplicationConstants.Category.PRIVATE:
                            {
                                string json = GetJsonFile("Private_Fitness_For_Human_Habitation/Fitness_For_Human_Habitation");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        default: break;
                    }
                }
            #endregion

            #region HHSRS Checklist       

                else if (type == Constants.ApplicationConstants.Category.HHSRS_CHECKLIST)
                {
                    switch (category)
                    {
                        case ApplicationConstants.Category.PRIVATE:
                            {
                                // HHSRS_CHECKLIST reads its file from the same folder as
                                // FITNESS_FOR_HUMAN_HABITAION, under a different file name.
                                string json = GetJsonFile("Private_Fitness_For_Human_Habitation/HHSRS_Checklist");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        default: break;
                    }
                }


            #endregion

            #region Extent of Damage

                else if (type == Constants.ApplicationConstants.Category.EXTENT_OF_DAMAGE)
                {
                    switch (category)
                    {
                        case ApplicationConstants.Category.PRIVATE:
                            {
                                string json = GetJsonFile("Private_Extent_of_Damage/Extent_of_Damage");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        default: break;
                    }
                }
            #endregion

            #region Condition

                else if (type == Constants.ApplicationConstants.Category.CONDITION)
                {
                    switch (category)
                    {
                        case ApplicationConstants.Category.PRIVATE:
                            {
                                string json = GetJsonFile("Private_Condition/Condition");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        default: break;
                    }
                }

            #endregion

            #region Colour

                else if (type == Constants.ApplicationConstants.Category.COLOURS)
                {
                    switch (category)
                    {
                        case ApplicationConstants.Category.PRIVATE:
                            {
                                string json = GetJsonFile("Private_Colours/Colours");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        default: break;
                    }
                }
        #endregion

            #region Item

                else if (type == Constants.ApplicationConstants.Category.ITEMS)
                {
                    switch (category)
                    {
                        case ApplicationConstants.Category.PRIVATE:
                            {
                                string json = GetJsonFile("Private_Items/Items");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                                DictionaryModelView.AddDictionaryItemIfNotExistInDB(false);
                            }
                            break;

                        default: break;
                    }
                }
        #endregion
            #region Default

                else
                {

                    // Any type not matched above, including an empty one with a non-matching
                    // section, ends here. With PRIVATE, it shows Private_Items/Items the same way
                    // the ITEMS branch does, but unlike that branch it does not call
                    // AddDictionaryItemIfNotExistInDB.
                    switch (category)
                    {
                        case ApplicationConstants.Category.PRIVATE:
                            {
                                string json = GetJsonFile("Private_Items/Items");
                                flvDictionarys.ItemsSource = DictionaryModelView.GetDictionaries(json, "");
                            }
                            break;

                        default: break;
                    }
                }
            #endregion
            // Nothing else is awaited in this method, and it returns true on every path, whether
            // or not a file was loaded.
            await Task.FromResult(true);
            return true;
        }

        /// <summary>
        /// Reloads the list with the filter shown by the pickers, read the same way as in OnAppearing.
        /// </summary>
        Task<bool> GetDictionaryDataForSelection()
        {
            // Each picker at index -1 maps to the same default GetDictionaryData uses: 0 for room
            // and section, "" for type and category. For example, an unselected type picker yields
            // type "".
            var roomID = drpRooms.SelectedIndex != -1 ? DictionaryModelView.SelectedRoom.RoomId : 0;
            var sectionID = drpSection.SelectedIndex != -1 ? DictionaryModelView.SelectedSection.IPSectionId : 0;
            var type = drpType.SelectedIndex != -1 ? drpType.SelectedItem.ToString() : "";
            var category = drpSelectCategory.SelectedIndex != -1 ? drpSelectCategory.SelectedItem.ToString() : "";
            return GetDictionaryData(roomID, sectionID, type, category);
        }

        #region From JSON

        /// <summary>
        /// Builds the file name by appending ApplicationConstants.JSON_EXTENSION, resolves it
        /// inside the dictionary directory through AppHelper.GetFilePath, and returns the text that
        /// ReadJsonFileFromDirectory gives back.
        /// </summary>
        string GetJsonFile(string fileName = "SOC")
        {
            var jsonFile = fileName + ApplicationConstants.JSON_EXTENSION;
            var jsonFilePath = AppHelper.GetFilePath(Constants.ApplicationConstants.FILE_DIRECTORY_NAME_DICTIONARY, jsonFile);
            var json = AppHelper.ReadJsonFileFromDirectory(jsonFilePath);
            return json; ;
        }
        #endregion


        #endregion

        #region  Layout

        /// <summary>
        /// Builds the whole page in code. The title view holds a label and an add button. The
        /// content has a hidden custom navigation bar above a main grid: row 0 holds the category
        /// selector, row 1 rooms, row 2 section and type side by side, and row 3 the list with a
        /// floating add button over it. The thirteen category names are added to the category
        /// picker here. Tapping a selector's grid toggles its picker through the btn*_Clicked
        /// handlers.
        /// </summary>
        void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.RowAnimationsEnabledProperty, true);
            BackgroundColor = Color.White;
            NavigationPage.SetHasNavigationBar(this, true);

            /* Title view */
            var grdTitleView = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grdTitleView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grdTitleView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            lblTitle = new Label
            {
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Dictionary",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = OnPlatformValue(Color.White, Color.White, Color.Black),
                FontFamily = HelveticaFont("HelveticaBold")
            };
            Grid.SetColumn(lblTitle, 0);
            grdTitleView.Children.Add(lblTitle);

            btnAddDictionary = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Spacing = 2,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(btnAddDictionary, 1);
            btnAddDictionary.GestureRecognizers.Add(CreateTapGesture(btnAddDictionary_Clicked));
            btnAddDictionary.Children.Add(new Image
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "iconAddWhite.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = OnPlatformValue(20d, 20d, 24d),
                WidthRequest = OnPlatformValue(20d, 20d, 24d)
            });
            btnAddDictionary.Children.Add(new Label
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Add New",
                VerticalTextAlignment = TextAlignment.Start,
                TextColor = Color.White,
                FontFamily = HelveticaFont("HelveticaRegular")
            });
            grdTitleView.Children.Add(btnAddDictionary);

            NavigationPage.SetTitleView(this, grdTitleView);

            /* Page content */
            var stkContent = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            grdNavigationBar = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Start
            };
            grdNavigationBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grdNavigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var imgToolbar = new Image
            {
                Aspect = Aspect.AspectFill,
                Source = "icon_Toolbar.png"
            };
            Grid.SetRow(imgToolbar, 0);
            Grid.SetColumn(imgToolbar, 0);
            Grid.SetColumnSpan(imgToolbar, 3);
            grdNavigationBar.Children.Add(imgToolbar);

            var stkBack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(stkBack, 0);
            Grid.SetColumn(stkBack, 0);
            stkBack.GestureRecognizers.Add(CreateTapGesture(btnBack_Clicked));
            var imgBack = new Image
            {
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "iconBackArrow.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 18
            };
            Grid.SetRow(imgBack, 0);
            Grid.SetColumn(imgBack, 0);
            stkBack.Children.Add(imgBack);
            grdNavigationBar.Children.Add(stkBack);

            lblTitlebarText = new Label
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Dictionary",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontFamily = HelveticaFont("HelveticaBold")
            };
            Grid.SetRow(lblTitlebarText, 0);
            Grid.SetColumn(lblTitlebarText, 1);
            grdNavigationBar.Children.Add(lblTitlebarText);

            btnAddDictionary1 = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = false,
                Spacing = 2,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(btnAddDictionary1, 2);
            btnAddDictionary1.GestureRecognizers.Add(CreateTapGesture(btnAddDictionary_Clicked));
            btnAddDictionary1.Children.Add(new Image
            {
                HeightRequest = 24,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "iconAddWhite.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 24
            });
            btnAddDictionary1.Children.Add(new Label
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Add New",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontFamily = HelveticaFont("HelveticaRegular")
            });
            grdNavigationBar.Children.Add(btnAddDictionary1);

            stkContent.Children.Add(grdNavigationBar);

            var grdMain = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 5,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grdMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grdMain.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grdMain.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            /* Category */
            var frmCategory = CreateOuterFrame(new Thickness(10, 10, 10, 0));
            Grid.SetRow(frmCategory, 0);
            Grid.SetColumn(frmCategory, 0);
            Grid.SetColumnSpan(frmCategory, 2);

            var grdCategory = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grdCategory.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grdCategory.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            grdCategory.GestureRecognizers.Add(CreateTapGesture(btnCategory_Clicked));

            lblSelectCategory = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = HelveticaFont("HelveticaRegular")
            };
            Grid.SetColumn(lblSelectCategory, 0);
            Grid.SetColumnSpan(lblSelectCategory, 2);
            grdCategory.Children.Add(lblSelectCategory);

            drpSelectCategory = CreateDropDownPicker("Select Category", new Thickness(10, 10, 10, 0), drpSelectCategory_SelectedIndexChanged);
            drpSelectCategory.FlowDirection = FlowDirection.MatchParent;
            Grid.SetRow(drpSelectCategory, 0);
            Grid.SetColumnSpan(drpSelectCategory, 2);
            drpSelectCategory.Items.Add("Items");
            drpSelectCategory.Items.Add("Colours");
            drpSelectCategory.Items.Add("Conditions");
            drpSelectCategory.Items.Add("Extent of Damage");
            drpSelectCategory.Items.Add("SOC Items");
            drpSelectCategory.Items.Add("SOC Comments");
            drpSelectCategory.Items.Add("Comments");
            drpSelectCategory.Items.Add("Inspection Items");
            drpSelectCategory.Items.Add("Inspection Comments");
            drpSelectCategory.Items.Add("Cleaning Schedule");
            drpSelectCategory.Items.Add("Maintenance");
            drpSelectCategory.Items.Add("Fitness for Human Habitation");
            drpSelectCategory.Items.Add("HHSRS Checklist");
            grdCategory.Children.Add(drpSelectCategory);

            var imgCategoryDropDown = CreateDropDownIcon(LayoutOptions.CenterAndExpand);
            Grid.SetColumn(imgCategoryDropDown, 1);
            grdCategory.Children.Add(imgCategoryDropDown);

            frmCategory.Content = CreateInnerFrame(grdCategory);
            grdMain.Children.Add(frmCategory);

            /* Rooms */
            frmRooms = CreateOuterFrame(new Thickness(10, 10, 10, 0));
            frmRooms.IsVisible = false;
            Grid.SetRow(frmRooms, 1);
            Grid.SetColumn(frmRooms, 0);
            Grid.SetColumnSpan(frmRooms, 2);

            var grdRooms = CreateDropDownGrid(LayoutOptions.FillAndExpand);
            grdRooms.HeightRequest = 40;
            grdRooms.GestureRecognizers.Add(CreateTapGesture(btnRoom_Clicked));

            lblRooms = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = HelveticaFont("HelveticaRegular")
            };
            Grid.SetRow(lblRooms, 0);
            Grid.SetColumn(lblRooms, 0);
            Grid.SetColumnSpan(lblRooms, 2);
            grdRooms.Children.Add(lblRooms);

            drpRooms = CreateDropDownPicker("Select Room", new Thickness(10, 10, 10, 0), drpRooms_SelectedIndexChanged);
            drpRooms.FlowDirection = FlowDirection.MatchParent;
            Grid.SetRow(drpRooms, 1);
            Grid.SetColumnSpan(drpRooms, 2);
            grdRooms.Children.Add(drpRooms);

            var imgRoomsDropDown = CreateDropDownIcon(LayoutOptions.CenterAndExpand);
            Grid.SetRow(imgRoomsDropDown, 0);
            Grid.SetColumn(imgRoomsDropDown, 1);
            grdRooms.Children.Add(imgRoomsDropDown);

            frmRooms.Content = CreateInnerFrame(grdRooms);
            grdMain.Children.Add(frmRooms);

            /* Section */
            frmSection = CreateOuterFrame(new Thickness(10, 10, 0, 0));
            frmSection.HorizontalOptions = LayoutOptions.FillAndExpand;
            frmSection.IsVisible = false;
            Grid.SetRow(frmSection, 2);
            Grid.SetColumn(frmSection, 0);

            var grdSection = CreateDropDownGrid(LayoutOptions.CenterAndExpand);
            grdSection.HeightRequest = 40;
            grdSection.GestureRecognizers.Add(CreateTapGesture(btnSection_Clicked));

            drpSection = CreateDropDownPicker("Select Section", new Thickness(10, 0, 0, 0), drpSection_SelectedIndexChanged);
            Grid.SetRow(drpSection, 2);
            Grid.SetColumn(drpSection, 0);
            grdSection.Children.Add(drpSection);

            lblSection = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = HelveticaFont("HelveticaRegular")
            };
            Grid.SetRow(lblSection, 0);
            Grid.SetColumn(lblSection, 0);
            grdSection.Children.Add(lblSection);

            var imgSectionDropDown = CreateDropDownIcon(LayoutOptions.FillAndExpand);
            Grid.SetRow(imgSectionDropDown, 0);
            Grid.SetColumn(imgSectionDropDown, 1);
            grdSection.Children.Add(imgSectionDropDown);

            frmSection.Content = CreateInnerFrame(grdSection);
            grdMain.Children.Add(frmSection);

            /* Type */
            frmType = CreateOuterFrame(new Thickness(0, 10, 10, 0));
            frmType.HorizontalOptions = LayoutOptions.FillAndExpand;
            frmType.IsVisible = false;
            Grid.SetRow(frmType, 2);
            Grid.SetColumn(frmType, 1);

            var grdType = CreateDropDownGrid(LayoutOptions.FillAndExpand);
            grdType.GestureRecognizers.Add(CreateTapGesture(btnType_Clicked));

            drpType = CreateDropDownPicker("Select Type", new Thickness(0, 0, 10, 0), drpType_SelectedIndexChanged);
            drpType.FlowDirection = FlowDirection.MatchParent;
            Grid.SetRow(drpType, 2);
            Grid.SetColumn(drpType, 1);
            grdType.Children.Add(drpType);

            lblType = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = HelveticaFont("HelveticaRegular")
            };
            Grid.SetRow(lblType, 0);
            Grid.SetColumn(lblType, 0);
            grdType.Children.Add(lblType);

            var imgTypeDropDown = CreateDropDownIcon(LayoutOptions.FillAndExpand);
            Grid.SetRow(imgTypeDropDown, 0);
            Grid.SetColumn(imgTypeDropDown, 1);
            grdType.Children.Add(imgTypeDropDown);

            frmType.Content = CreateInnerFrame(grdType);
            grdMain.Children.Add(frmType);

            /* Dictionary list */
            var grdList = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(grdList, 3);
            Grid.SetColumnSpan(grdList, 2);
            grdList.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdList.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            grdHeader = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(grdHeader, 0);
            grdHeader.Children.Add(new Image
            {
                Aspect = Aspect.Fill,
                Source = "Icon_Header.png"
            });
            lblHeader = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "Dictionary records.",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = HelveticaFont("HelveticaRegular")
            };
            grdHeader.Children.Add(lblHeader);
            grdList.Children.Add(grdHeader);

            flvDictionarys = new ListView
            {
                Margin = new Thickness(0),
                HasUnevenRows = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(LoadDictionaryItemTemplate),
                Footer = new Grid { Padding = new Thickness(0, 0, 0, 20) }
            };
            Grid.SetRow(flvDictionarys, 1);
            flvDictionarys.SetValue(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ListView.IsFastScrollEnabledProperty, true);
            flvDictionarys.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.RowAnimationsEnabledProperty, true);
            flvDictionarys.ItemTapped += flvDictionarys_FlowItemTapped;
            grdList.Children.Add(flvDictionarys);

            lblNoRecords = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false,
                Text = "No result found.",
                TextColor = Color.LightGray,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = HelveticaFont("HelveticaRegular")
            };
            Grid.SetRow(lblNoRecords, 1);
            grdList.Children.Add(lblNoRecords);

            grdMain.Children.Add(grdList);

            /* Floating add button */
            btnAddDictionary11 = new Image
            {
                Margin = new Thickness(0, 0, 15, 15),
                Aspect = Aspect.AspectFit,
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = false,
                Source = "iconAddNew.png",
                VerticalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 60
            };
            Grid.SetRow(btnAddDictionary11, 3);
            Grid.SetColumnSpan(btnAddDictionary11, 2);
            btnAddDictionary11.GestureRecognizers.Add(CreateTapGesture(btnAddDictionary_Clicked));
            grdMain.Children.Add(btnAddDictionary11);

            stkContent.Children.Add(grdMain);

            Content = stkContent;
        }

        /// <summary>
        /// Picks the value for the current platform: Android, iOS or UWP. Any other platform gets
        /// default(T), for example null for a font name or 0 for a size.
        /// </summary>
        static T OnPlatformValue<T>(T android, T iOS, T uwp)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android: return android;
                case Device.iOS: return iOS;
                case Device.UWP: return uwp;
                default: return default(T);
            }
        }

        /// <summary>
        /// The parameter is used as the Android font family. iOS and UWP always get the fixed
        /// Helvetica families, whatever name is passed.
        /// </summary>
        static string HelveticaFont(string androidFont)
        {
            return OnPlatformValue(androidFont, FontFamilyIOS, FontFamilyUWP);
        }

        /// <summary>
        /// Creates one single-tap recognizer per call. btnAddDictionary_Clicked is attached to
        /// three separate recognizers, so any of the three add buttons opens the same flow.
        /// </summary>
        static TapGestureRecognizer CreateTapGesture(EventHandler handler)
        {
            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapGesture.Tapped += handler;
            return tapGesture;
        }

        /// <summary>
        /// The outer frame is 40 high and filled with FrameBorderColor. Its content is expected to
        /// be a CreateInnerFrame, whose 1-unit margin lets that colour show as the border.
        /// </summary>
        static Frame CreateOuterFrame(Thickness margin)
        {
            return new Frame
            {
                Margin = margin,
                Padding = new Thickness(0),
                BackgroundColor = FrameBorderColor,
                CornerRadius = 5,
                HasShadow = false,
                HeightRequest = 40
            };
        }

        /// <summary>
        /// A white frame inset by 1 on every side. Inside a 40-high outer frame it leaves a 1-unit
        /// coloured edge around a 38-high area, with matching corner radius.
        /// </summary>
        static Frame CreateInnerFrame(View content)
        {
            return new Frame
            {
                Margin = new Thickness(1),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 5,
                HasShadow = false,
                Content = content
            };
        }

        /// <summary>
        /// One 40-high row and two columns: a star column for the label or picker, and a fixed
        /// 30-wide column for the drop-down icon.
        /// </summary>
        static Grid CreateDropDownGrid(LayoutOptions verticalOptions)
        {
            var grid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = verticalOptions
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            return grid;
        }

        /// <summary>
        /// Every picker starts hidden and shows the "icondropdown" image. Its handler is attached
        /// here, so SelectedIndexChanged also fires for programmatic SelectedIndex changes, which
        /// is why the handlers check isCascadingSelection.
        /// </summary>
        static ExtRoundPicker CreateDropDownPicker(string title, Thickness margin, EventHandler selectedIndexChanged)
        {
            var picker = new ExtRoundPicker
            {
                Title = title,
                Margin = margin,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Image = "icondropdown",
                IsVisible = false,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontFamily = HelveticaFont("HelveticaRegular")
            };
            picker.SelectedIndexChanged += selectedIndexChanged;
            return picker;
        }

        /// <summary>
        /// The drop-down arrow is 20 by 20, pushed to the end of its cell with a 10-unit right
        /// margin.
        /// </summary>
        static Image CreateDropDownIcon(LayoutOptions verticalOptions)
        {
            return new Image
            {
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "icondropdown.png",
                VerticalOptions = verticalOptions,
                WidthRequest = 20
            };
        }

        #endregion
    }
}
