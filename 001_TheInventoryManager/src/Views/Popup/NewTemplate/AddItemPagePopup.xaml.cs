/*
 * Shows a popup form for adding an inspection item to one category of an inventory report, or for
 * renaming an existing item. Text can be typed, spoken, or picked from a per-category dictionary
 * of item names. The constructor stores the report, category and item ids and loads that
 * dictionary. OnAppearing then chooses the add or rename title; for a rename it also fills the
 * fields from the stored header and hides the dictionary controls. Saving a new item copies the
 * field layout of the category's last item under the next item id, then writes a header placed
 * after it. Closing through either close control, or a successful save, closes the popup and
 * raises isRefresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.Speak;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.NewTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddItemPagePopup : Rg.Plugins.Popup.Pages.PopupPage, IDisposable
    {
        /// <summary>
        /// Handles every read and write this popup makes against the stored report data.
        /// </summary>
        SectionItemService sectionItemService = new SectionItemService();
        /// <summary>
        /// Holds the dictionary entries for the current category. The picker lists their names, and
        /// a pick takes the sub text of the first entry with that name.
        /// </summary>
        List<InspectionItemDictionary> inspectionItemDictionaries;
        /// <summary>
        /// Subscribers receive EventArgs.Empty after a close or a successful save, so the opening
        /// page can reload its items.
        /// </summary>
        public event EventHandler isRefresh;
        int categoryId;
        int inventoryId;
        string categoryName;
        /// <summary>
        /// Item being renamed. A value above 0 puts OnAppearing into rename mode.
        /// </summary>
        int? itemId;
        /// <summary>
        /// The dictionary loads here, before the page appears, so the item picker already has names
        /// when it is tapped.
        /// </summary>
        public AddItemPagePopup(int inventoryId, int categoryId, string categoryName, int? itemId)
        {
            InitializeComponent();
            this.categoryId = categoryId;
            this.inventoryId = inventoryId;
            this.categoryName = categoryName;
            this.itemId = itemId;
            // Set to an empty list before loading, so it stays empty rather than null if the load
            // throws.
            inspectionItemDictionaries = new List<InspectionItemDictionary>();
            GetInspItemDisc(this.categoryId);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Both entries get word suggestions each time the popup appears.
            txtItemName.Keyboard = Xamarin.Forms.Keyboard.Create(KeyboardFlags.Suggestions);
            txtSubText.Keyboard = Xamarin.Forms.Keyboard.Create(KeyboardFlags.Suggestions);
            // A null itemId makes this lifted comparison false, so the add title is shown.
            if (itemId > 0)
            {
                lblTitle.Text = "Rename Item - (" + categoryName.Trim() + ")";
                // Loads the saved name and sub text into the entries and switches the form into
                // rename layout.
                GetItemHeaderByItemId(inventoryId, itemId);
            }
            else
            {
                lblTitle.Text = "Add Item - (" + categoryName.Trim() + ")";
            }
        }

        /// <summary>
        /// Sets the content to zero scale instantly, then grows it to full size over 500 ms with a
        /// bounce easing.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// A missing header leaves the entries empty and the add controls visible. Errors are
        /// logged to file and shown to the user instead of being thrown.
        /// </summary>
        public void GetItemHeaderByItemId(int inventoryId, int? itemId)
        {
            try
            {
                var result = sectionItemService.GetItemHeaderByItemId(inventoryId, itemId);
                if (result != null)
                {
                    FillControl(result);
                }
            }

            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Rename mode only edits the name and sub text, so the dictionary add button, the item
        /// picker and the note are hidden.
        /// </summary>
        public void FillControl(InspectionItemHeader inspectionItemHeader)
        {
            try
            {
                txtItemName.Text = inspectionItemHeader.ItemName;
                txtSubText.Text = inspectionItemHeader.SubText;
                btnAdd.IsVisible = false;
                btnItems.IsVisible = false;
                lblNote.IsVisible = false;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Replaces the whole cached list with the service result. If the call throws, the previous
        /// list is kept.
        /// </summary>
        public void GetInspItemDisc(int categoryId)
        {
            try
            {
                inspectionItemDictionaries = sectionItemService.GetInspItemDisc(categoryId);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Returning false keeps a tap outside the popup from closing it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            // The hardware back button uses the base popup behaviour and does not raise isRefresh.
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Plays a short pulse (to 110% and back, 100 ms each) before closing. It then raises
        /// isRefresh even though nothing was saved.
        /// </summary>
        async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);
                PopupService.ClosePopup();
                isRefresh.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Closes the same way as the close button, without the pulse.
        /// </summary>
        void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
                isRefresh.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Pressing the keyboard's completion key in the name entry moves focus to the sub text
        /// entry.
        /// </summary>
        void txtItemName_Completed(object sender, EventArgs e)
        {
            try
            {
                txtSubText.Focus();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Validates the name, then either creates a new item modelled on the category's latest
        /// item or renames the current one. The popup stays open after a validation message or a
        /// save that reports failure.
        /// </summary>
        async void btnOk_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnOk.ScaleTo(1.1, 100, Easing.Linear);
                await btnOk.ScaleTo(1, 100, Easing.Linear);
                // Whitespace-only names count as missing, and the entry is cleared to empty before
                // the message shows at the top.
                if (string.IsNullOrEmpty(txtItemName.Text) || string.IsNullOrWhiteSpace(txtItemName.Text))
                {
                    txtItemName.Text = string.Empty;
                    Common.DisplayInfoTopMessage(ResourceMessage.requireditemName);
                    return;
                }
                else
                {
                    // Only an itemId of exactly 0 takes the add path. Any other value, null
                    // included, goes to the rename update below.
                    if (itemId == 0)
                    {
                        // A name already used in this report and category is rejected and nothing
                        // is written.
                        if (sectionItemService.isExistItemName(inventoryId, txtItemName.Text, categoryName))
                        {
                            Common.DisplayInfoMessage(ResourceMessage.itemExist);
                            return;
                        }
                        else
                        {
                            var headerResult = sectionItemService.GetLastInspItemHeader(inventoryId, categoryName);
                            // Without a last header there is no template, so nothing is saved.
                            if (headerResult == null || !headerResult.Any())
                            {
                                return;
                            }
                            // The new item reuses the field definitions of the item referenced by
                            // that last header.
                            int? oldItemId = headerResult.FirstOrDefault().ItemID;
                            var result = sectionItemService.GetInspectionItemByInvId(inventoryId, oldItemId);
                            int newItemId = sectionItemService.GetLastItemId(inventoryId);
                            // Item ids are allocated per report. For example, if the report's last
                            // item id is 7, every copied field and the new header get id 8.
                            newItemId = newItemId + 1;
                            // Saves one InspectionItem per template field before the header. Each
                            // copy keeps its name, type and options but starts with an empty
                            // answer.
                            foreach (var item in result)
                            {
                                InspectionItem inspectionItem = new InspectionItem();
                                inspectionItem.FieldAnswer = string.Empty;
                                inspectionItem.FieldName = item.FieldName;
                                inspectionItem.FieldType = item.FieldType;
                                inspectionItem.FieldOptions = item.FieldOptions;
                                inspectionItem.ReportID = inventoryId;
                                inspectionItem.ItemID = newItemId;
                                sectionItemService.SaveInspItem(inspectionItem);
                            }
                            InspectionItemHeader inspectionItemHeader = new InspectionItemHeader();
                            inspectionItemHeader.ReportID = inventoryId;
                            // A null sub text is stored as an empty string.
                            inspectionItemHeader.SubText = txtSubText.Text ?? string.Empty;
                            inspectionItemHeader.ItemName = txtItemName.Text;
                            inspectionItemHeader.ItemID = newItemId;
                            // FieldCount equals the number of field rows copied above.
                            inspectionItemHeader.FieldCount = result.Count();
                            // Section position and template type come from the template header.
                            // The item position is one past it, so 3 becomes 4 and the new item
                            // sorts right after the template.
                            inspectionItemHeader.InspectionSectionPosition = headerResult[0].InspectionSectionPosition;
                            inspectionItemHeader.InspectionCategoryName = categoryName;
                            inspectionItemHeader.InspectionCategoryID = categoryId;
                            inspectionItemHeader.TemplateTypeNumber = headerResult[0].TemplateTypeNumber;
                            inspectionItemHeader.ItemPosition = headerResult[0].ItemPosition + 1;
                            // Closing and refreshing happen only when the header save reports
                            // success.
                            if (sectionItemService.SaveInspItemHeader(inspectionItemHeader))
                            {
                                PopupService.ClosePopup();
                                isRefresh.Invoke(this, EventArgs.Empty);
                            }
                        }

                    }
                    else
                    {
                        // A rename changes only the name and sub text, with a null sub text stored
                        // as empty. Field rows are untouched.
                        if (sectionItemService.UpdateItemHeader(inventoryId, itemId, txtItemName.Text, txtSubText.Text ?? string.Empty))
                        {
                            PopupService.ClosePopup();
                            isRefresh.Invoke(this, EventArgs.Empty);
                        }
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
        /// Opens the dictionary picker showing the category's item names in cached order, after the
        /// same 100 ms pulse as the other buttons.
        /// </summary>
        async void btnItems_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnItems.ScaleTo(1.1, 100, Easing.Linear);
                await btnItems.ScaleTo(1, 100, Easing.Linear);
                var dictItemsPage = new DictionaryMenuListPopupPage(inspectionItemDictionaries.Select(x => x.ItemName).ToArray(), ResourceMessage.itemEntries,false);
                PopupNavigation.PushAsync(dictItemsPage);
                // The handler is attached after the push and reacts only to a string sender. A
                // pick fills the name and the sub text of the first entry whose name matches.
                dictItemsPage.isRefresh += (se, ev) =>
                {
                    if (se is string result)
                    {
                        txtItemName.Text = result;
                        txtSubText.Text = inspectionItemDictionaries.Where(x => x.ItemName == result)
                                                                    .Select(x => x.SubText)
                                                                    .FirstOrDefault();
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
        /// Saves the typed name and sub text as a dictionary entry for this category, not as an
        /// inspection item. It then reloads the cache so the picker lists the new name.
        /// </summary>
        void btnAdd_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The dictionary entry needs a name. Unlike the OK button, a blank entry is left
                // as typed.
                if (string.IsNullOrEmpty(txtItemName.Text) || string.IsNullOrWhiteSpace(txtItemName.Text))
                {
                    Common.DisplayInfoTopMessage(ResourceMessage.requireditemName);
                    return;
                }
                InspectionItemDictionary inspectionItemDictionary = new InspectionItemDictionary();
                inspectionItemDictionary.InspectionCategoryID = categoryId;
                inspectionItemDictionary.ItemName = txtItemName.Text;
                inspectionItemDictionary.SubText = txtSubText.Text ?? string.Empty;
                if (sectionItemService.SaveInspItemDisc(inspectionItemDictionary))
                {
                    GetInspItemDisc(categoryId);
                    Common.DisplaySuccessMessage(ResourceMessage.itemSaved, 2);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Adds recognized speech to the item name. A non-blank field gets a space and the new
        /// text, so "Kitchen" plus "sink" gives "Kitchen sink"; a blank field is replaced outright.
        /// </summary>
        async void btnSpeechItemName_Clicked(object sender, EventArgs e)
        {
            try
            {
                string speechText = string.Empty;
                await btnSpeechItemName.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeechItemName.ScaleTo(1, 100, Easing.Linear);
                // Other platforms await the platform recognizer through DependencyService and
                // apply its text right away.
                if (Device.OS != TargetPlatform.iOS)
                {
                    var speechResult = await DependencyService.Get<DependencyServices.ISpeechRecognition>().VoiceRecognize();
                    speechText = speechResult;
                    if (!string.IsNullOrEmpty(txtItemName.Text) && !string.IsNullOrWhiteSpace(txtItemName.Text))
                    {
                        txtItemName.Text = txtItemName.Text + " " + speechText;
                    }
                    else
                    {
                        txtItemName.Text = speechText;
                    }
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    // On iOS, SpeakPopupPage collects the speech, and the text is applied only
                    // when that page raises isRefresh.
                    var awaitPopup = new SpeakPopupPage();
                    PopupNavigation.PushAsync(awaitPopup);
                    awaitPopup.isRefresh += (s, e1) =>
                    {
                        // The sender carries the recognized text. A non-string sender yields null.
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtItemName.Text) && !string.IsNullOrWhiteSpace(txtItemName.Text))
                        {
                            txtItemName.Text = txtItemName.Text + " " + speechText;
                        }
                        else
                        {
                            txtItemName.Text = speechText;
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
        /// Same flow as the item-name speech button, applied to the sub text entry instead.
        /// </summary>
        async void btnSpeechSubText_Clicked(object sender, EventArgs e)
        {
            try
            {

                string speechText = string.Empty;
                await btnSpeechSubText.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeechSubText.ScaleTo(1, 100, Easing.Linear);

                if (Device.OS != TargetPlatform.iOS)
                {
                    var speechResult = await DependencyService.Get<DependencyServices.ISpeechRecognition>().VoiceRecognize();
                    speechText = speechResult;
                    if (!string.IsNullOrEmpty(txtSubText.Text) && !string.IsNullOrWhiteSpace(txtSubText.Text))
                    {
                        txtSubText.Text = txtSubText.Text + " " + speechText;
                    }
                    else
                    {
                        txtSubText.Text = speechText;
                    }
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    var awaitPopup = new SpeakPopupPage();
                    PopupNavigation.PushAsync(awaitPopup);
                    awaitPopup.isRefresh += (s, e1) =>
                    {
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtSubText.Text) && !string.IsNullOrWhiteSpace(txtSubText.Text))
                        {
                            txtSubText.Text = txtSubText.Text + " " + speechText;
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
        /// Forces a garbage collection across all generations rather than releasing this page's
        /// fields. The service and the dictionary list stay referenced.
        /// </summary>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
