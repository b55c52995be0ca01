/*
 * End-to-end tests of report search drive the app through the Ui and HostApp helpers. Each test
 * starts a logged-in session and seeds reports, either as local database rows through
 * ConvertReportService or as JSON files in a stub server's store. It then searches, taps a result
 * row and chooses an action from its menu. Results are checked against the local tables or the
 * current page. HostApp.WaitUntil polls for each outcome because deletes, downloads and
 * conversions finish after the tap returns.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Host;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.NewTemplate;
using TheInventoryManager.Views.SearchReport;
using Xamarin.Forms;
using Xunit;

namespace TheInventoryManager.Tests
{
    public class SearchTests
    {
        /// <summary>
        /// LocalId keys reports written on the device and ServerId keys the one served by the stub,
        /// so copies and downloads can be told apart; some tests add a second local report as
        /// LocalId + 1.
        /// </summary>
        const int LocalId = 501, ServerId = 100001;

        /// <summary>A check-in on this device: its address, one room, one item and one photo.</summary>
        static void MakeLocalReport()
        {
            // Every row here shares InventoryID LocalId, which is how the delete and convert tests
            // find them again; the item names the room "Lounge", matching the room row.
            var service = new ConvertReportService();
            service.SaveAddress(new address { InventoryID = LocalId, Addr1 = "12 Elm Street", TownCity = "Leeds", Postcode = "LS1 4AB", JobType = "Check In", LocalCreatedDateTime = "2024-05-01 10:00:00" });
            service.SaveInvRooms(new invrooms { InventoryID = LocalId, RoomName = "Lounge", RoomOrder = 1 });
            service.SaveInvData(new invdata { InventoryID = LocalId, RoomName = "Lounge", SectionName = "Fixtures", TypeName = "room", ItemName = "Door", Condition = "Good" });
            service.SaveInvPhoto(new invphoto { InventoryID = LocalId, itemPhoto = new byte[] { 1, 2, 3 } });
        }

        /// <summary>stubs/Server holding a report for the clerk's account, with one photo, and the app started logged in against it.</summary>
        static async Task<Microsoft.AspNetCore.Builder.WebApplication> StartWithServerReport(string store)
        {
            Directory.CreateDirectory(Path.Combine(store, "reports"));
            Directory.CreateDirectory(Path.Combine(store, "photos", ServerId.ToString()));
            // AccountNo 1001 matches the AccountNumber in users.json, tying the report to the
            // logged-in account; the item's ItemId 1 is the one the photo file below refers to.
            File.WriteAllText(Path.Combine(store, "reports", ServerId + ".json"), "{\"AddressData\":{\"InventoryId\":" + ServerId + ",\"AccountNo\":1001,\"Addr1\":\"7 Oak Road\",\"TownCity\":\"York\",\"Postcode\":\"YO1 7HH\",\"JobType\":\"Inventory\",\"Exported\":true,"
                + "\"LocalCreatedDateTime\":\"2024-04-01T09:00:00\",\"Latest\":\"2024-04-01T09:00:00\"},\"InvRooms\":[{\"InventoryId\":" + ServerId + ",\"RoomName\":\"Kitchen\",\"RoomOrder\":1}],"
                + "\"InvDatas\":[{\"InventoryId\":" + ServerId + ",\"ItemId\":1,\"RoomName\":\"Kitchen\",\"SectionName\":\"Fixtures\",\"TypeName\":\"room\",\"ItemName\":\"Sink\"}],\"SOCdatas\":[],\"Actions\":[]}");
            File.WriteAllText(Path.Combine(store, "photos", ServerId.ToString(), "1.json"), "{\"Id\":1,\"InventoryId\":" + ServerId + ",\"ItemId\":1,\"Photo\":\"AQID\"}");
            File.WriteAllText(Path.Combine(store, "users.json"), "[{\"UserName\":\"clerk@example.com\",\"Password\":\"s3cret\",\"AccountNumber\":1001}]");
            // Port 0 lets the OS choose a free port, so the real address is only known from
            // server.Urls after StartAsync.
            var server = Server.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--Store", store, "--Logging:LogLevel:Default=Warning" });
            await server.StartAsync();
            ShellTests.StartLoggedIn();
            // The trailing slash makes relative request paths append to the base address instead
            // of replacing its last segment, per standard URI resolution.
            Utility.HttpClientFactory.BaseAddress = server.Urls.First() + "/";
            return server;
        }

        /// <summary>Searches from the menu's search page and returns the results page once it lists something.</summary>
        static SearchReportContentsPage Search(string database, string text, string option = "Address")
        {
            var page = Ui.Open<SearchReportPage>("slSearchReport");
            Ui.Find<Picker>(page, "drpDatabase").SelectedItem = database;
            Ui.Find<Picker>(page, "drpOption").SelectedItem = option;
            Ui.Find<Entry>(page, "txtSearch").Text = text;
            HostApp.Tap(Ui.Find<Button>(page, "btnSearch"));
            // The wait needs both the navigation and a non-empty list; ItemsSource is null until
            // results load, hence the null-conditional and the comparison with true on the
            // resulting bool?.
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is SearchReportContentsPage results
                && results.FindByName<ListView>("flvSearchReports").ItemsSource?.Cast<object>().Any() == true));
            // The cast cannot fail here, because the assertion above already saw this page type.
            return (SearchReportContentsPage)HostApp.CurrentPage;
        }

        /// <summary>Taps the text of the first result row and picks an action from its menu.</summary>
        static void Act(SearchReportContentsPage results, string action)
        {
            var list = results.FindByName<ListView>("flvSearchReports");
            // A cell built from the list's own template and bound to the first item gets the same
            // binding context as a rendered row, without looking up platform views.
            var cell = (ViewCell)list.ItemTemplate.CreateContent();
            cell.BindingContext = list.ItemsSource.Cast<object>().First();
            // Walks Grid, Frame, Grid, then the first StackLayout, the element whose tap opens the
            // menu; if the template's layout changes, this cast chain throws.
            var details = ((Grid)((Frame)((Grid)cell.View).Children[0]).Content).Children.OfType<StackLayout>().First();
            HostApp.Tap(details);
            Ui.Choose(action);
        }

        [Fact]
        public void LocalReportIsFoundByTownAndOpened()
        {
            ShellTests.StartLoggedIn();
            MakeLocalReport();
            // A second report with no town checks that the search tolerates a missing TownCity and
            // does not list that report.
            new ConvertReportService().SaveAddress(new address { InventoryID = LocalId + 1, Addr1 = "3 Elm Close", Postcode = "LS2 1AA", JobType = "Inventory" }); // no town
            // Lowercase "leeds" still finds "Leeds", so this search ignores case.
            var results = Search("Local", "leeds", "Town / City");
            // Single proves that only the report with a matching town was listed.
            Assert.Equal(LocalId, ((address)results.FindByName<ListView>("flvSearchReports").ItemsSource.Cast<object>().Single()).InventoryID);
            Act(results, "Open");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.GetType().Name == "InventoryReportPage"));
        }

        [Fact]
        public void DeletedReportLeavesNoRows()
        {
            ShellTests.StartLoggedIn();
            MakeLocalReport();
            // "LS1" matches the start of "LS1 4AB" but not the other seeded postcodes in these
            // tests.
            Act(Search("Local", "LS1", "Postcode"), "Delete");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is DeleteConfirmationPopupPage));
            // The answer is queued before the tap, so it is already waiting when the second
            // question is asked.
            HostApp.Answers.Enqueue("Yes"); // the report was never exported: the page asks again
            HostApp.Tap(HostApp.CurrentPage, "btnYes");
            var service = new ConvertReportService();
            // The rows go table by table on the handler's own thread: wait for a table deleted after the others.
            Assert.True(HostApp.WaitUntil(() => service.GetAllInvRoomsbyByInvId(LocalId).Count == 0));
            // After the rooms table empties, the address, item and photo tables are checked
            // without waiting.
            Assert.False(new SearchReportService().isExistReport(LocalId));
            Assert.Empty(service.GetAllInvDataByInventoryId(LocalId));
            Assert.Empty(service.GetAllInvPhotoByInvId(LocalId));
        }

        [Fact]
        public void SelectAllTicksEveryLocalReport()
        {
            ShellTests.StartLoggedIn();
            MakeLocalReport();
            // This second report is also in Leeds, so the search lists two rows for Select All.
            new ConvertReportService().SaveAddress(new address { InventoryID = LocalId + 1, Addr1 = "3 Elm Close", TownCity = "Leeds", Postcode = "LS2 1AA", JobType = "Inventory", LocalCreatedDateTime = "2024-05-02 10:00:00" });
            var results = Search("Local", "Leeds", "Town / City");
            // The check image in the "Select All" header ticks every listed report.
            HostApp.Tap(results, "imgChkAll");
            var rows = results.FindByName<ListView>("flvSearchReports").ItemsSource.Cast<address>().ToList();
            Assert.Equal(2, rows.Count);
            Assert.All(rows, a => Assert.True(a.IsSelect));
            // Ticking the rows makes the bulk delete button visible.
            Assert.True(results.FindByName<View>("btnDelete").IsVisible);
        }

        [Fact]
        public async Task ServerReportIsFoundOnlineAndDownloadedWithPhotos()
        {
            string store = ShellTests.NewDataDir();
            await using var server = await StartWithServerReport(store);
            // The option defaults to "Address", and "Oak" matches "7 Oak Road" on the server.
            Act(Search("Online", "Oak"), "Download");
            var service = new ConvertReportService();
            // The photo is the last thing checked for, and the wait is longer because the download
            // goes over HTTP.
            Assert.True(HostApp.WaitUntil(() => service.GetAllInvPhotoByInvId(ServerId).Count == 1, 20000));
            Assert.Equal("7 Oak Road", service.GetAddresByInvId(ServerId).Addr1);
            Assert.Equal(0, App.dbConn.ExecuteScalar<int>("select Invoiced from address where InventoryID = ?", ServerId)); // the report is not invoiced
            Assert.Equal("Sink", service.GetAllInvDataByInventoryId(ServerId).Single().ItemName);
            // The bytes stored locally must equal the photo the test expects from the server's
            // photo file.
            Assert.Equal(new byte[] { 1, 2, 3 }, service.GetAllInvPhotoByInvId(ServerId).Single().itemPhoto);
        }

        [Fact]
        public async Task ServerReportIsConvertedToCheckOutWithEveryCheckInPhoto()
        {
            string store = ShellTests.NewDataDir();
            await using var server = await StartWithServerReport(store);
            // A second photo that belongs to no item.
            File.WriteAllText(Path.Combine(store, "photos", ServerId.ToString(), "2.json"), "{\"Id\":2,\"InventoryId\":" + ServerId + ",\"Photo\":\"BAUG\"}");
            Act(Search("Online", "Oak"), "Convert to Check Out");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is ConvertReportConfirmPopupPage));
            HostApp.Tap(Ui.Find<View>(HostApp.CurrentPage, "btnContinue"));
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.GetType().Name == "InventoryReportPage", 20000));
            // Single works because the server report is never downloaded here, so the only local
            // report is the new copy.
            var copy = new SearchReportService().GetAllSearchReports().Single();
            Assert.Equal("Check Out", copy.JobType);
            // Both check-in photos are carried over, the one with no item too.
            var photos = App.dbConn.Query<invphoto>("select * from invphoto where InventoryID = ? and OriginCheckinId = ?", copy.InventoryID, ServerId);
            // Ordering by the first byte makes the comparison independent of the order the photos
            // were saved in.
            Assert.Equal(new[] { new byte[] { 1, 2, 3 }, new byte[] { 4, 5, 6 } }, photos.Select(p => p.itemPhoto).OrderBy(b => b[0]));
        }

        [Fact]
        public void CheckInIsConvertedToCheckOutWithItsRoomsAndItems()
        {
            ShellTests.StartLoggedIn();
            MakeLocalReport();
            Act(Search("Local", "Leeds", "Town / City"), "Convert to Check Out");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is ConvertReportConfirmPopupPage));
            HostApp.Tap(Ui.Find<View>(HostApp.CurrentPage, "btnContinue"));
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.GetType().Name == "InventoryReportPage", 20000));
            // The copy is whichever report is not the seeded check-in.
            var copy = new SearchReportService().GetAllSearchReports().Single(a => a.InventoryID != LocalId);
            Assert.Equal("Check Out", copy.JobType);
            Assert.Equal(0, copy.origCheckinID); // never exported: not linked, the clerk is told
            Assert.Contains(ResourceMessage.convertLocalMessage, HostApp.Messages);
            var service = new ConvertReportService();
            Assert.Equal(new[] { "Lounge", "Key Exchange", "Meter Cupboard" }, service.GetAllInvRoomsbyByInvId(copy.InventoryID).Select(r => r.RoomName)); // a check-out has the fixed rooms
            Assert.Equal("Door", service.GetAllInvDataByInventoryId(copy.InventoryID).Single().ItemName);
        }

        [Fact]
        public void InspectionIsConvertedToNewInspectionFromTheSearchPageMenu()
        {
            ShellTests.StartLoggedIn();
            var inspection = new address { InventoryID = LocalId, Addr1 = "4 Ash Lane", TownCity = "Hull", Postcode = "HU1 1AA", JobType = "Inspection", LocalCreatedDateTime = "2024-05-01 10:00:00" };
            new ConvertReportService().SaveAddress(inspection);
            var page = Ui.Open<SearchReportPage>("slSearchReport");
            page.FillMenus(LocalId, "Inspection", "", LocalId.ToString(), false, "Local", inspection, null); // what a tap on its row does
            Ui.Choose("Convert to New Inspection");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is ConvertReportConfirmPopupPage));
            HostApp.Tap(Ui.Find<View>(HostApp.CurrentPage, "btnContinue"));
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.GetType().Name == "InventoryReportPage", 20000));
            // Converting an inspection keeps the job type "Inspection" on the new report.
            Assert.Equal("Inspection", new SearchReportService().GetAllSearchReports().Single(a => a.InventoryID != LocalId).JobType);
        }

        [Fact]
        public void EmptySearchIsRefused()
        {
            ShellTests.StartLoggedIn();
            var page = Ui.Open<SearchReportPage>("slSearchReport");
            HostApp.Tap(Ui.Find<Button>(page, "btnSearch"));
            // With no search text, the page shows the required-search message.
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(ResourceMessage.requiredSearch)));
            // The page must not navigate away after refusing the search.
            Assert.Same(page, HostApp.CurrentPage);
        }
    }
}
