/*
 * End-to-end xUnit tests that drive the app's export, Dropbox, backup/restore, dictionary and
 * old-database sync screens against a real stub server started in-process. StartOnline seeds the
 * server's user store, starts it on a free port, logs the app in, points HttpClientFactory at the
 * server and saves one local report (address, room, photo) under LocalId. Each test then taps
 * named controls through HostApp and waits on pages, popups or messages. Outcomes are checked both
 * in the app's local services and in files the server writes under the store folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Host;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.BackUpRestore;
using TheInventoryManager.Views.DropBox;
using TheInventoryManager.Views.NewReport.Export;
using TheInventoryManager.Views.Popup.DropBox;
using TheInventoryManager.Views.Popup.SubmitDatabase;
using TheInventoryManager.Views.Popup.Sync;
using Xamarin.Forms;
using Xunit;

namespace TheInventoryManager.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Id of the seeded local report. The export test expects it to be replaced by a
        /// server-issued id.
        /// </summary>
        const int LocalId = 601;
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own data folder
        /// for the server store.
        /// </summary>
        string store = ShellTests.NewDataDir();

        /// <summary>stubs/Server with the clerk's account, then the app started logged in against it.</summary>
        async Task<WebApplication> StartOnline()
        {
            // The folder must exist before users.json is written into it.
            Directory.CreateDirectory(store);
            File.WriteAllText(Path.Combine(store, "users.json"), "[{\"UserName\":\"clerk@example.com\",\"Password\":\"s3cret\",\"AccountNumber\":1001}]");
            var server = Server.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--Store", store, "--Logging:LogLevel:Default=Warning" });
            await server.StartAsync();
            // Login must happen before the report is saved, so the saved rows land in the
            // logged-in app's database.
            ShellTests.StartLoggedIn();
            // The trailing slash lets relative API paths resolve under the server root.
            HttpClientFactory.BaseAddress = server.Urls.First() + "/";
            var service = new ConvertReportService();
            service.SaveAddress(new address { InventoryID = LocalId, Addr1 = "3 Mill Lane", TownCity = "Hull", Postcode = "HU1 1AA", JobType = "Check In", LocalCreatedDateTime = "2024-05-01 10:00:00" });
            service.SaveInvRooms(new invrooms { InventoryID = LocalId, RoomName = "Hall", RoomOrder = 1 });
            // These three bytes are compared after a round trip through the server in the export
            // test.
            service.SaveInvPhoto(new invphoto { InventoryID = LocalId, itemPhoto = new byte[] { 4, 5, 6 } });
            return server;
        }

        static ExportTabbedPage OpenExport()
        {
            // Opens the export tabs for the seeded report with job type "Check In" and account
            // 1001, matching the account seeded in users.json.
            var page = new ExportTabbedPage(LocalId, "Check In", 1001, null);
            Common.MasterPage.Detail.Navigation.PushAsync(page);
            return page;
        }

        /// <summary>
        /// Taps a signature button, fills the name and two pad points in the popup, saves, and
        /// waits for the popup stack to empty. A second signature cannot start until the stack is
        /// empty.
        /// </summary>
        static void Sign(Page signatures, string button, string name)
        {
            HostApp.Tap(signatures, button);
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is Views.Popup.Export.SignaturePopupPage));
            var popup = HostApp.CurrentPage;
            popup.FindByName<Entry>("txtSignName").Text = name;
            // Two points are enough for the pad to hold a non-empty signature.
            popup.FindByName<SignaturePad.Forms.SignaturePadView>("signature").Points = new[] { new Point(1, 1), new Point(20, 9) };
            HostApp.Tap(popup, "btnSave");
            Assert.True(HostApp.WaitUntil(() => PopupNavigation.PopupStack.Count == 0));
        }

        [Fact]
        public async Task SignedReportIsExportedAndTheServerGivesItBack()
        {
            await using var server = await StartOnline();
            var export = OpenExport();
            var signatures = export.Children.OfType<SignaturePage>().Single();
            Sign(signatures, "btnAddTenantSign", "Tom Tenant");
            Sign(signatures, "btnAddClerkSign", "Cath Clerk");
            var signed = new SignatureService().GetSignatureByInvId(LocalId);
            Assert.Equal("Cath Clerk", signed.ClerkName);
            Assert.NotNull(signed.TenantSignature);

            // Queues the answer for the confirmation dialog that btnComplete raises, so the test
            // is not blocked by it.
            HostApp.Answers.Enqueue("Confirm");
            HostApp.Tap(export, "btnComplete");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.FindByName<Button>("btnOk") != null));
            HostApp.Tap(HostApp.CurrentPage, "btnOk");
            // Upload goes over HTTP, so this wait allows 30 seconds instead of the default.
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is Views.Popup.Export.ExportCompletePopupPage, 30000));
            HostApp.Tap(HostApp.CurrentPage, "btnClose");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.GetType().Name == "DashboardPage"));

            var local = new SearchReportService().GetAllSearchReports().Single();
            // After export the local report carries an id above 100000 instead of 601, and is
            // marked exported.
            Assert.True(local.InventoryID > 100000 && local.Exported);
            // The room saved under 601 must be readable under the new id, so the rooms were moved
            // with the report.
            Assert.Equal("Hall", new ConvertReportService().GetAllInvRoomsbyByInvId(local.InventoryID).Single().RoomName);
            var download = await new API.AddressAPI().GetInventoryDownload(local.InventoryID);
            var report = (Domain.Server.InventoryDownloadBase)download.Value;
            Assert.Equal("3 Mill Lane", report.AddressData.Addr1);
            var photo = report.InvPhotos.Single();
            var bytes = await new API.AddressAPI().GetPhotoByIdandInventoryId(photo.Id, local.InventoryID);
            // The server returns the photo as a base64 string, decoded here back to the original
            // bytes.
            Assert.Equal(new byte[] { 4, 5, 6 }, Convert.FromBase64String((string)bytes.Value));
            // The server keeps each report as reports/<id>.json, and the tenant's signature name
            // must appear in it.
            Assert.Contains("Tom Tenant", File.ReadAllText(Path.Combine(store, "reports", local.InventoryID + ".json")));
        }

        [Fact]
        public async Task ExportWithTheServerStoppedShowsTheConnectionMessage()
        {
            var server = await StartOnline();
            // Stopping the server before the upload forces the connection failure the test
            // expects.
            await server.DisposeAsync();
            var export = OpenExport();
            HostApp.Answers.Enqueue("Confirm");
            HostApp.Tap(export, "btnUploadTemp");
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(ResourceMessage.connectionFail), 30000));
            // A failed upload must leave the report unexported.
            Assert.False(new SearchReportService().GetAllSearchReports().Single().Exported);
        }

        [Fact]
        public void PhotoUploadedToDropboxIsListedAndImported()
        {
            ShellTests.StartLoggedIn();
            // Upload page for three photo bytes. The arguments 1 and LocalId are passed as the
            // page's constructor takes them.
            var upload = new UploadDropBoxPage(new byte[] { 7, 8, 9 }, 1, LocalId);
            Common.MasterPage.Detail.Navigation.PushAsync(upload);
            var web = upload.FindByName<WebView>("wvDropBox");
            // What the sign-in page does once the user allows the app: it goes to the redirect address with the token.
            Assert.True(HostApp.WaitUntil(() => web.Source != null, 15000));
            web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, "https://www.dropbox.com/1/oauth2/redirect_receiver#access_token=tok&token_type=bearer", WebNavigationResult.Success));
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(ResourceMessage.imgUploaded)));

            var popup = new DropboxImagesPopup(new SettingsService().GetSettingByName("DropboxToken"));
            byte[] imported = null;
            // The popup raises refresh with the imported bytes as sender.
            popup.refresh += (s, e) => imported = (byte[])s;
            PopupNavigation.PushAsync(popup);
            var list = popup.FindByName<ListView>("lsvFiles");
            Assert.True(HostApp.WaitUntil(() => list.ItemsSource?.Cast<ImageData>().Any() == true));
            // Uploaded files are expected to be named with an "Inv-" prefix.
            Assert.StartsWith("Inv-", list.ItemsSource.Cast<ImageData>().Single().DisplayName);
            list.NotifyRowTapped(0, null);
            Assert.True(HostApp.WaitUntil(() => imported != null));
            Assert.Equal(new byte[] { 7, 8, 9 }, imported);
        }

        [Fact]
        public async Task DatabaseIsSubmittedAndRestoredWithTheReport()
        {
            await using var server = await StartOnline();
            HostApp.Tap(Common.MasterPage.Master, "slBackUp");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is BackUpRestorePage));
            var page = HostApp.CurrentPage;
            HostApp.Tap(page, "btnBackUp");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is DatabaseCompletedPopupPage, 20000));
            // The server stores a submitted database as databases/<user name>.db.
            Assert.True(File.Exists(Path.Combine(store, "databases", "clerk@example.com.db")));
            HostApp.Tap(HostApp.CurrentPage, "btnClose");

            await new SearchReportService().DeleteReportById(LocalId);
            Assert.Empty(new SearchReportService().GetAllSearchReports());
            HostApp.Tap(page, "btnRestore");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is DatabaseCompletedPopupPage, 30000));
            Assert.Equal("3 Mill Lane", new SearchReportService().GetAllSearchReports().Single().Addr1);
            HostApp.Tap(HostApp.CurrentPage, "btnClose");

            // A restore cancelled midway keeps the database as it was, with a report added since the backup.
            new ConvertReportService().SaveAddress(new address { InventoryID = LocalId + 1, Addr1 = "5 Dock Street", TownCity = "Hull", Postcode = "HU1 2BB", JobType = "Check In", LocalCreatedDateTime = "2024-05-02 10:00:00" });
            // Writes straight into the server's copy a 20 MiB photo (20 × 1024 × 1024 = 20,971,520
            // bytes). This makes the restore slow enough to tap Cancel while "Restoring..." is
            // shown.
            using (var backup = new SQLite.SQLiteConnection(Path.Combine(store, "databases", "clerk@example.com.db")))
                backup.Insert(new invphoto { InventoryID = LocalId, itemPhoto = new byte[20 * 1024 * 1024] });
            HostApp.Tap(page, "btnRestore");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.FindByName<Label>("lblUploading")?.Text == "Restoring...", 30000));
            HostApp.Tap(HostApp.CurrentPage, "btnCancel");
            Assert.True(HostApp.WaitUntil(() => PopupNavigation.PopupStack.Count == 0));
            // Both reports must remain: the restored one and the one added after the backup.
            Assert.Equal(new[] { "3 Mill Lane", "5 Dock Street" }, new SearchReportService().GetAllSearchReports().Select(r => r.Addr1).OrderBy(a => a));
        }

        [Fact]
        public async Task DictionaryIsRestoredFromTheChosenBackup()
        {
            await using var server = await StartOnline();
            var dictionaries = new DictionaryService();
            dictionaries.SaveColour(new colour { Colour = "Teal" });
            var page = Ui.Open<BackUpRestorePage>("slBackUp");
            HostApp.Tap(page, "btnDictBackUp");
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(ResourceMessage.dictAddSuccess)));
            // Removing the colour before the second backup means only the older backup still holds
            // it.
            dictionaries.deleteColor(dictionaries.GetAllColours().Single(c => c.Colour == "Teal").c_id);
            // Clears earlier messages so the next wait sees only the new success message.
            HostApp.Messages.Clear();
            HostApp.Tap(page, "btnDictBackUp");
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(ResourceMessage.dictAddSuccess)));

            HostApp.Tap(page, "btnDictList");
            var list = page.FindByName<ListView>("lsvDictionary");
            Assert.True(HostApp.WaitUntil(() => list.IsVisible));
            list.NotifyRowTapped(1, null); // the older backup, listed below the newer one
            HostApp.Tap(page, "btnDictRestore");
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(ResourceMessage.dicStored)));
            // Restoring the older backup brings the deleted colour back.
            Assert.Contains("Teal", dictionaries.GetAllColours().Select(c => c.Colour));
        }

        [Fact]
        public async Task DictionaryRestoreWithNoBackupSaysSo()
        {
            await using var server = await StartOnline();
            var page = Ui.Open<BackUpRestorePage>("slBackUp");
            HostApp.Tap(page, "btnDictList");
            // With no dictionary backup on the server, listing shows the no-backup message.
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(ResourceMessage.noDiscBackUp)));
        }

        [Fact]
        public async Task OldDatabaseIsSyncedToTheServerAndRemoved()
        {
            await using var server = await StartOnline();
            // Points the app at a databases folder under its data directory, where it looks for
            // old database files by name.
            App.existingDBPath = Path.Combine(HostApp.DataDir, "databases");
            string old = Path.Combine(App.existingDBPath, "TIMDATA.sqlite");
            // Copies the live database as the old TIMDATA.sqlite file. Its size is kept to compare
            // with what the server stores.
            File.Copy(App.dbConn.DatabasePath, old);
            long size = new FileInfo(old).Length;

            // Offline, or before a sign-in, the upload stops at once; cancel then closes the popup and keeps the old database.
            async Task<object> Cancelled(string shown)
            {
                object result = null;
                var sync = new SyncDataPopupPage(new List<string> { "TIMDATA.sqlite" });
                // The popup raises isRefresh with a bool as sender: false on cancel, true after a
                // finished sync.
                sync.isRefresh += (s, e) => result = s;
                await PopupNavigation.PushAsync(sync);
                Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(shown)));
                HostApp.Tap(sync, "btnCancel");
                Assert.True(HostApp.WaitUntil(() => PopupNavigation.PopupStack.Count == 0));
                return result;
            }
            // The connectivity flag is restored in finally so a failed assert does not leave later
            // steps offline.
            Plugin.Connectivity.CrossConnectivity.Connected = false;
            try
            {
                Assert.Equal(false, await Cancelled(ResourceMessage.checkIntenet));
            }
            finally
            {
                Plugin.Connectivity.CrossConnectivity.Connected = true;
            }
            Assert.Equal(false, await Cancelled(ResourceMessage.CredeNotFound));
            // Neither cancelled attempt may delete the old file.
            Assert.True(File.Exists(old));

            // The upload checks credentials that only a real authentication against the server
            // provides. StartLoggedIn alone leads to CredeNotFound.
            Assert.True(await LoginProcessing.Authenticate(Common.UserName, Common.Password));
            object synced = null;
            var popup = new SyncDataPopupPage(new List<string> { "TIMDATA.sqlite" });
            popup.isRefresh += (s, e) => synced = s;
            await PopupNavigation.PushAsync(popup);
            // The sync uploads the whole file, so the wait allows up to 60 seconds.
            Assert.True(HostApp.WaitUntil(() => synced != null, 60000));
            Assert.Equal(true, synced);
            Assert.False(File.Exists(old));
            Assert.Equal(size, new FileInfo(Path.Combine(store, "databases", "clerk@example.com.db")).Length);
        }
    }
}
