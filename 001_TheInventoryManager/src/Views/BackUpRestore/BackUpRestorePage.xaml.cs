/*
 * Backup and restore screen for the user's database file and for the dictionary tables. Each
 * button signs in again first through LoginProcessing.Authenticate and stops if that fails. The
 * database backup and restore run in popups that report back through isRefresh, and Completed
 * shows the outcome. The dictionary backup reads every local dictionary into a BackupDictionary
 * and posts it. The dictionary restore first needs a backup listed by btnDictList_Clicked and
 * ticked in lsvDictionary; it then empties and refills the local tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.API;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.SubmitDatabase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.BackUpRestore
{
    /// <summary>
    /// Backs the user's database up to the server (SubmtDbPopupPage) and restores it from there
    /// (DownloadDbPopupPage); DatabaseCompletedPopupPage tells the user when either has finished.
    /// Backs the dictionaries up to the server and replaces them with a backup chosen from its list.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackUpRestorePage : ContentPage
    {
        /// <summary>
        /// The account the dictionary backup is filed under; the database popups are not given it.
        /// </summary>
        private int accountNo;

        public BackUpRestorePage(int accountNo)
        {
            InitializeComponent();
            this.accountNo = accountNo;
            // Button texts come from the resource messages.
            btnBackUp.Text = ResourceMessage.strDbUploadTitle;
            btnRestore.Text = ResourceMessage.strDbRestoreTitle;
        }

        private async void btnBackUp_Clicked(object sender, EventArgs e)
        {
            // As before all online work, a fresh sign-in gives the session's token.
            if (!await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                return;
            // The popup gets the file path of the open main connection, so the backup works on the
            // live data file.
            var page = new SubmtDbPopupPage(App.dbConn.DatabasePath, false);
            // The popup's sender, not the event args, carries the outcome, and Completed reads it.
            page.isRefresh += (s, ev) => Completed(s, ResourceMessage.dbComplete, ResourceMessage.dbSubmited);
            PopupNavigation.PushAsync(page);
        }

        private async void btnRestore_Clicked(object sender, EventArgs e)
        {
            if (!await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                return;
            var page = new DownloadDbPopupPage();
            // The restore closes App.dbConn and writes the file under it, so the connection is
            // opened again whatever the outcome.
            page.isRefresh += (s, ev) =>
            {
                App.InitialCheck();
                Completed(s, ResourceMessage.strRestoreDbComplete, ResourceMessage.strRestoredDbSuccess);
            };
            PopupNavigation.PushAsync(page);
        }

        private async void btnDictBackUp_Clicked(object sender, EventArgs e)
        {
            if (!await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                return;
            var backup = new BackupDictionary { AccountNumber = accountNo };
            using (var service = new BackupService())
            {
                // Every dictionary is read inside the service's using block, so the service is
                // disposed before the network call.
                backup.DictionaryColours = service.GetAllColour().Select(x => new DictionaryColour { Colour = x.Colour }).ToList();
                backup.DictionaryConditions = service.GetAllConditions().Select(x => new DictionaryCondition { Condition = x.Condition }).ToList();
                backup.DictionaryExtents = service.GetAllExtent().Select(x => new DictionaryExtent { Extent = x.Extent }).ToList();
                backup.DictionaryNotes = service.GetAllNotes().Select(x => new DictionaryNote { NoteText = x.NoteText }).ToList();
                // The local SOC type is text while the server's is int?: "2" becomes 2, and an
                // empty or non-numeric value becomes null.
                backup.DictionarySOCitems = service.GetAllSOCItems().Select(x => new DictionarySOCitem { SOCitem = x.SOCitem, SOCtype = int.TryParse(x.SOCtype, out int type) ? type : (int?)null }).ToList();
                backup.DictionarySectionItems = service.GetAllsectionItems().Select(x => new DictionarySectionItem { RoomName = x.RoomName, SectionName = x.SectionName, TypeName = x.TypeName, ItemName = x.ItemName }).ToList();
                backup.InspectionItemDictionarys = service.GetAllInspectionItemDictionary().Select(x => new InspectionItemDictionary { InspectionCategoryId = x.InspectionCategoryID, ItemName = x.ItemName, SubText = x.SubText }).ToList();
                backup.InspectionNotesDictionarys = service.GetAllInspectionNotesDictionary().Select(x => new InspectionNotesDictionary { InspectionCategoryId = x.InspectionCategoryID, InspectionNote = x.InspectionNote }).ToList();
                // The inspection type dictionary is sent even though a restore does not write it
                // back.
                backup.InspectionTypeDictionarys = service.GetAllInspectionTypeDictionary().Select(x => new InspectionTypeDictionary { TemplateTypeNumber = x.TemplateTypeNumber, FieldName = x.FieldName, FieldType = x.FieldType, FieldPosition = x.FieldPosition }).ToList();
                backup.BasicDictionarys = service.GetAllBasicDictionary().Select(x => new BasicDictionary { DictionaryType = x.DictionaryType, DictionaryText = x.DictionaryText }).ToList();
            }
            // A false result gets an error alert; success gets a short toast.
            if (await new BackupAPI().BackupDictionary(backup))
                Common.DisplaySuccessMessage(ResourceMessage.dictAddSuccess);
            else
                Common.DisplayErrorMessage(ResourceMessage.dictNotAdd);
        }

        /// <summary>
        /// Lists the server's dictionary backups, each with its date and a radio tick to choose it.
        /// </summary>
        private async void btnDictList_Clicked(object sender, EventArgs e)
        {
            if (!await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                return;
            var list = await new BackupAPI().GetDictionaryList();
            // A null list ends the handler here without a message from this page.
            if (list == null)
                return;
            if (list.Count == 0)
            {
                Common.DisplayInfoMessage(ResourceMessage.noDiscBackUp);
                return;
            }
            // The list and the restore button appear only once at least one backup exists.
            lsvDictionary.ItemsSource = list;
            lsvDictionary.IsVisible = btnDictRestore.IsVisible = true;
        }

        private void lsvDictionary_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection drops the highlight and lets the same row raise ItemTapped
            // again.
            lsvDictionary.SelectedItem = null;
            // Relies on ItemsSource being the List<DictionaryHeader> set by btnDictList_Clicked.
            // Only the tapped header ends up checked, which gives a single choice, and each image
            // is refreshed to match its flag.
            foreach (var header in (List<DictionaryHeader>)lsvDictionary.ItemsSource)
            {
                header.IsCheck = header == e.Item;
                header.CheckImage = header.CheckChangeImage();
            }
        }

        /// <summary>
        /// Replaces the local dictionaries with the chosen backup (the inspection type list is not
        /// in a backup's records and stays as it is).
        /// </summary>
        private async void btnDictRestore_Clicked(object sender, EventArgs e)
        {
            // The choice is checked before signing in, so no server call is made without one.
            var header = (lsvDictionary.ItemsSource as List<DictionaryHeader>)?.FirstOrDefault(x => x.IsCheck);
            if (header == null)
            {
                Common.DisplayInfoMessage(ResourceMessage.dictSelection);
                return;
            }
            if (!await LoginProcessing.Authenticate(Common.UserName, Common.Password))
                return;
            var data = await new BackupAPI().GetRecordsByDictionaryId(header.DictionaryId);
            if (data == null)
                return;
            using (var service = new BackupService())
            {
                // Each table is emptied and then filled from the backup, so a list that is empty
                // in the backup leaves its table empty.
                await service.deleteAllBasicDictionary();
                foreach (var x in data.BasicDictionarys)
                    await service.SaveBasicDictionary(new Domain.Local.BasicDictionary { DictionaryType = x.DictionaryType, DictionaryText = x.DictionaryText });
                service.deleteAllColour();
                foreach (var x in data.DictionaryColours)
                    await service.SaveColour(new Domain.Local.colour { Colour = x.Colour });
                service.deleteAllConditions();
                foreach (var x in data.DictionaryConditions)
                    await service.SaveConditions(new Domain.Local.conditions { Condition = x.Condition });
                service.deleteAllExtents();
                foreach (var x in data.DictionaryExtents)
                    await service.SaveExtent(new Domain.Local.extent { Extent = x.Extent });
                service.deleteAllNotes();
                foreach (var x in data.DictionaryNotes)
                    await service.SaveNotes(new Domain.Local.notes { NoteText = x.NoteText });
                service.deleteAllSectionItems();
                foreach (var x in data.DictionarySectionItems)
                    await service.SaveSectionItem(new Domain.Local.sectionitems { RoomName = x.RoomName, SectionName = x.SectionName, TypeName = x.TypeName, ItemName = x.ItemName });
                service.deleteAllSOCItems();
                foreach (var x in data.DictionarySOCitems)
                    await service.SaveSOCItems(new Domain.Local.socitems { SOCitem = x.SOCitem, SOCtype = Convert.ToString(x.SOCtype) });
                service.deleteAllInspItemDict();
                foreach (var x in data.InspectionItemDictionarys)
                    await service.SaveInspItemDict(new Domain.Local.InspectionItemDictionary { InspectionCategoryID = x.InspectionCategoryId, ItemName = x.ItemName, SubText = x.SubText });
                service.deleteAllInspNoteDict();
                foreach (var x in data.InspectionNotesDictionarys)
                    await service.SaveInspNoteDict(new Domain.Local.InspectionNotesDictionary { InspectionCategoryID = x.InspectionCategoryId, InspectionNote = x.InspectionNote });
            }
            // Shown after all nine tables have been replaced.
            Common.DisplaySuccessMessage(ResourceMessage.dicStored);
        }

        /// <summary>
        /// The popups raise isRefresh with "FileSaved" on success, else with the failure text.
        /// </summary>
        private void Completed(object result, string title, string message)
        {
            // Runs on the main thread, so the popup and the alert are shown on the UI thread
            // whichever thread raised isRefresh.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Convert.ToString turns a null result into an empty string, which then shows
                // nothing.
                if (Convert.ToString(result) == "FileSaved")
                {
                    var page = new DatabaseCompletedPopupPage(title, message);
                    // Nothing follows the closing of the completion popup, so its handler is
                    // empty.
                    page.isRefresh += (s, ev) => { };
                    PopupNavigation.PushAsync(page);
                }
                else if (!string.IsNullOrEmpty(result as string))
                {
                    Common.DisplayErrorMessage(result as string);
                }
            });
        }
    }
}
