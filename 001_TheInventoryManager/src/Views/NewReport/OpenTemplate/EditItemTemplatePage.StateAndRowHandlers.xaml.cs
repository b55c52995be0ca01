/*
 * Edits the answers to one inspection item's question rows in a template report. It builds the
 * rows once from the section item service, and its handlers react to taps on note icons, speech
 * input, yes/no pickers, checkboxes and radio options. Handlers find controls by walking the built
 * layout: the first child of slContaints is a Grid whose row StackLayouts carry the ClassId "stk"
 * plus the item id. isUpdateValue records unsaved edits; handlers that change an answer set it,
 * and it is reset right after the rows are bound. isUIUpdated keeps the rows from being rebuilt,
 * while photos are reloaded on every appearance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.NewTemplate;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.OpenTemplate
{
    public partial class EditItemTemplatePage : ContentPage
    {
        /// <summary>
        /// Numeric codes for the kinds of answer field: text area, select list, checked select list
        /// and signature control.
        /// </summary>
        static class AppConstants
        {
            public static class FieldType
            {
                public const int qaTextArea = 1, qaSelectList = 2, qaSelectedListCheck = 3, qaSignatureControl = 5;
            }
        }

        int inventoryId, categoryId, templateTypeNumber;
        /// <summary>
        /// Nullable item id, passed unchanged both to the item query and to the photo query.
        /// </summary>
        int? InspItemId;
        string itemName, categoryName, guidanceNote;
        bool isExported, isUIUpdated, isUpdateValue, isUseCustomCamera;
        /// <summary>
        /// Each platform has its own font name; platforms other than iOS and Android get the font
        /// through an asset-path form.
        /// </summary>
        string fontMedium = Device.RuntimePlatform == Device.iOS ? "HelveticaNeue MediumCond" : Device.RuntimePlatform == Device.Android ? "HelveticaRegular" : "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";
        List<InspectionItem> inspectionItems = new List<InspectionItem>();
        List<invphoto> invPhotos = new List<invphoto>();
        List<string> dictionaryItem = new List<string>();
        SKImage imgcanvasBackground;
        /// <summary>
        /// The worker is created with the page, and its handlers are attached in the constructor.
        /// </summary>
        BackgroundWorker backgroundWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        SectionItemService sectionItemService = new SectionItemService();
        SettingsService settingsService = new SettingsService();
        ReportService reportService = new ReportService();
        DictionaryService disctionaryService = new DictionaryService();

        public EditItemTemplatePage(int inventoryId, int? itemId, string itemName, int categoryId, bool isExported, int templateTypeNumber, string categoryName, string subText)
        {
            InitializeComponent();
            this.inventoryId = inventoryId;
            this.InspItemId = itemId;
            this.itemName = itemName;
            this.categoryId = categoryId;
            this.isExported = isExported;
            this.templateTypeNumber = templateTypeNumber;
            this.categoryName = categoryName;
            lblTitle.Text = lblTitlebarText.Text = categoryName;
            lblTitleQuestion.Text = itemName;
            lblQuestionSubText.Text = subText;
            // The draft-issue button shows only when the setting named by Settings.FixFloEnabled
            // has the value "1". A missing setting gives null here, so the button stays hidden.
            btnCreateIssueDraft.IsVisible = settingsService.GetSettingByName(Settings.FixFloEnabled.ToString())?.sValue == "1";
            flvItemPhotos.FlowColumnTemplate = LoaddataTemplateItem();
            ImageRow3();
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            GetCustomCameraByType();
            // The rows are built once; coming back from the photo, camera or issue pages keeps
            // the answers typed so far and only reloads the photos.
            if (!isUIUpdated)
            {
                inspectionItems = sectionItemService.GetAllInspItemsByInvId(inventoryId, InspItemId);
                // Takes the first non-blank guidance note among the items; when every note is
                // blank the result is null and the info button is hidden.
                guidanceNote = inspectionItems.Select(x => x.GuidanceNotes).FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
                btnInfo.IsVisible = guidanceNote != null;
                BindControls(inspectionItems);
                // Binding the stored answers can raise change handlers, such as CheckedChanged, so
                // the flag is cleared afterwards and loading does not count as an edit.
                isUpdateValue = false;
                isUIUpdated = true;
            }
            GetImageByItemId(inventoryId, InspItemId);
        }

        ExtEditor GetAnswerEditor(int inspectionItemId)
        {
            // The row with this id must already be built. If no row has it, the lookup yields null
            // and the next line throws. The editor is the first child of the row's second
            // StackLayout.
            var stkMain = (slContaints.Children[0] as Grid).Children.FirstOrDefault(x => x.ClassId == "stk" + inspectionItemId) as StackLayout;
            return (stkMain.Children[1] as StackLayout).Children.FirstOrDefault() as ExtEditor;
        }

        /// <summary>
        /// Lets the user pick one text and adds it on a new line of the item's notes editor.
        /// </summary>
        void ShowNotesList(IEnumerable<string> notes, int inspectionItemId)
        {
            try
            {
                var popup = new DictionaryMenuListPopupPage(notes.ToArray(), ResourceMessage.selectComments);
                PopupNavigation.PushAsync(popup);
                // The popup passes the picked text as the sender; null or "Cancel" leaves the
                // editor as it is.
                popup.isRefresh += (se, ev) =>
                {
                    var value = se as string;
                    if (value != null && value != "Cancel")
                    {
                        var txtComments = GetAnswerEditor(inspectionItemId);
                        isUpdateValue = true;
                        // For example, the editor "Scuffed" plus the pick "Clean" gives "Scuffed",
                        // a newline, then "Clean"; an empty or blank editor gives just "Clean".
                        txtComments.Text = string.IsNullOrWhiteSpace(txtComments.Text) ? value : txtComments.Text + Environment.NewLine + value;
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
        /// The comments icon reads notes for the page's own category; the interior, exterior and
        /// general handlers below use the fixed category ids 1, 2 and 0.
        /// </summary>
        void ImageComments_Tapped(int inspectionItemId) => ShowNotesList(disctionaryService.GetAllInspNoteByCategoryId(categoryId).Select(x => x.InspectionNote), inspectionItemId);
        void ImageInterior_Tapped(InspectionItem item) => ShowNotesList(disctionaryService.GetAllInspNoteByCategoryId(1).Select(x => x.InspectionNote), item.InspectionItemID);
        void ImageExterior_Tapped(InspectionItem item) => ShowNotesList(disctionaryService.GetAllInspNoteByCategoryId(2).Select(x => x.InspectionNote), item.InspectionItemID);
        void ImageGenaral_Tapped(InspectionItem item) => ShowNotesList(disctionaryService.GetAllInspNoteByCategoryId(0).Select(x => x.InspectionNote), item.InspectionItemID);
        /// <summary>
        /// The options are stored in braces. For example, "{Good}{Fair}{ }" splits into "Good",
        /// "Fair" and " ", and the blank entry is then dropped.
        /// </summary>
        void ImageOverallConditionPop_Tapped(InspectionItem item) => ShowNotesList(item.FieldOptions.Split(new char[] { '{', '}' }, StringSplitOptions.RemoveEmptyEntries).Where(x => !string.IsNullOrWhiteSpace(x)), item.InspectionItemID);

        async void ImageSpech_Tapped(InspectionItem item)
        {
            try
            {
                var txtComments = GetAnswerEditor(item.InspectionItemID);
                // A blank speech result leaves the editor unchanged; otherwise the text is joined
                // to existing text with ", ".
                string speechText = await WaitForSpeechToText();
                if (!string.IsNullOrWhiteSpace(speechText))
                    txtComments.Text = string.IsNullOrWhiteSpace(txtComments.Text) ? speechText : txtComments.Text + ", " + speechText;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Offers the item's notes text to the inspection notes dictionary.
        /// </summary>
        void ImageAddItems_Tapped(InspectionItem item)
        {
            try
            {
                // The popup receives the page's category id and the editor's current text.
                var popupPage = new AddToNoteDiscPopupPage(categoryId, GetAnswerEditor(item.InspectionItemID).Text);
                PopupNavigation.PushAsync(popupPage);
                popupPage.isRefresh += (s1, e1) => { };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Shows the picked yes/no answer in the framed box beside the hidden picker.
        /// </summary>
        void ExtRoundPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (ExtRoundPicker)sender;
            // The picker's parent StackLayout holds, as its first child, a Frame inside a Frame
            // around a Grid. The first Label in that Grid shows the answer, and a null selection
            // gives an empty string.
            var frame = (picker.Parent as StackLayout).Children[0] as Frame;
            ((frame.Content as Frame).Content as Grid).Children.OfType<Label>().First().Text = Convert.ToString(picker.SelectedItem);
            isUpdateValue = true;
        }

        void grid_Tapped(object sender, EventArgs e)
        {
            // The tapped grid sits three parents below the row's StackLayout. Focusing the hidden
            // picker there opens it.
            var imgstk = (sender as View).Parent.Parent.Parent as StackLayout;
            imgstk.Children.OfType<ExtRoundPicker>().First().Focus();
        }

        /// <summary>
        /// Any toggle of the switch counts as an edit.
        /// </summary>
        void Switch1_Toggled(object sender, ToggledEventArgs e, InspectionItem item) => isUpdateValue = true;

        void ChkFieldName_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Checkboxes carry the ClassId "chk" plus the item id. A stored answer that is neither
            // true/false nor empty, such as a field name, never marks an edit. A stored "true"
            // marks one only when the box is unchecked.
            var item = inspectionItems.FirstOrDefault(x => "chk" + x.InspectionItemID == ((CheckBox)sender).ClassId);
            // Loading a stored "true" or the field name itself raises this too; only a real
            // change from the stored answer counts as an edit.
            if (item == null || string.IsNullOrEmpty(item.FieldAnswer) || (item.FieldAnswer.ToLower() == "true" && !e.Value) || (item.FieldAnswer.ToLower() == "false" && e.Value))
                isUpdateValue = true;
        }

        void Checkboxtap_Tapped(object sender, EventArgs e, InspectionItem item)
        {
            var chkFieldName = (sender as StackLayout).Children.OfType<CheckBox>().First();
            // Flipping the box raises CheckedChanged, which decides whether this counts as an
            // edit.
            chkFieldName.IsChecked = !chkFieldName.IsChecked;
        }

        /// <summary>
        /// Keeps the chosen option as the item's answer and marks only its radio image.
        /// </summary>
        void Radiotap_Tapped(InspectionItem item, string option)
        {
            try
            {
                // The answer is written straight onto the item object held in inspectionItems.
                item.FieldAnswer = option;
                isUpdateValue = true;
                // ResetOption gets the row's ClassId, the same key the next line uses to find the
                // row.
                ResetOption("stk" + item.InspectionItemID);
                var stkMain = (slContaints.Children[0] as Grid).Children.First(x => x.ClassId == "stk" + item.InspectionItemID) as StackLayout;
                // Option rows are StackLayouts with an Image first and a Label second; every row
                // whose label equals the chosen text gets the checked image.
                foreach (var optionRow in stkMain.Children.OfType<StackLayout>().Where(x => (x.Children[1] as Label).Text == option))
                    (optionRow.Children[0] as Image).Source = "icon_Radio_Check.png";
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
