/*
 * Drives the new-report flows end to end through the host, starting each test from the logged-in
 * dashboard via OpenNewReport. The report form is reached either by report type through
 * OpenReportType or through a template and layout, and FillAddress fills it. Most tests then save
 * the report and read the results straight from the app's services or database. After a save, the
 * new report's id is taken from the id table's last counter, so every check runs against the
 * report just made. RoomsTests reuses OpenNewReport, OpenReportType and FillAddress to make a
 * report the same way.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Host;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Views.NewReport;
using TheInventoryManager.Views.Popup.Confirmation;
using Xamarin.Forms;
using Xunit;

namespace TheInventoryManager.Tests
{
    /// <summary>New report by type and by template, property photos, the address checks, through the Host's start.</summary>
    public class NewReportTests
    {
        /// <summary>Dashboard "add new" tile → New Report page (report type and template tabs).</summary>
        internal static async Task<TemplateTabbedPage> OpenNewReport()
        {
            // Taps the add-new tile on the page StartLoggedIn returns, then polls until the host's
            // top page is the tabbed new-report page; the cast below is only reached once that
            // assertion has passed.
            await HostApp.Tap(ShellTests.StartLoggedIn(), "grdAddNew");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is TemplateTabbedPage));
            return (TemplateTabbedPage)HostApp.CurrentPage;
        }

        internal static AddNewReportPage OpenReportType(TemplateTabbedPage tabs, string reportType)
        {
            // The report-type list's ItemsSource holds the type names themselves, so the row to
            // tap is found by the name's index in that list.
            var list = tabs.reportTypePage.FindByName<ListView>("flvReportType");
            list.NotifyRowTapped(((System.Collections.IList)list.ItemsSource).IndexOf(reportType), null);
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is AddNewReportPage));
            return (AddNewReportPage)HostApp.CurrentPage;
        }

        /// <summary>
        /// Sets the three fields the form needs before a save;
        /// EmptyPostcodeIsRefusedAndNothingIsSaved passes a single space as the postcode to reach
        /// the refusal.
        /// </summary>
        internal static void FillAddress(Page page, string postcode = "AB1 2CD")
        {
            page.FindByName<Entry>("txtAddress1").Text = "1 High Street";
            page.FindByName<Entry>("txtPostcode").Text = postcode;
            page.FindByName<Entry>("txtPreparedBy").Text = "Clerk";
        }

        /// <summary>
        /// Reads a report's address row by InventoryID; FirstOrDefault gives null when no row was
        /// saved, and the property reads in the tests then fail on that null.
        /// </summary>
        static address Address(int id) => App.dbConn.Query<address>("select * from address where InventoryID = ?", id).FirstOrDefault();

        [Fact]
        public async Task NewReportByTypeSavesAddressDetailsAndQuestionsThenOpensTheReport()
        {
            var page = OpenReportType(await OpenNewReport(), "Check In");
            FillAddress(page);
            // The tap goes to the image's parent view rather than to the image itself; the answer
            // it records is read back below as EvidenceofPets.
            await HostApp.Tap((View)page.FindByName<Image>("imgEvdPetsYes").Parent);
            await HostApp.Tap(page, "btnSave");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is InventoryReportPage));

            // The test takes the id table's last counter as the new report's id, and the address,
            // property info and additional questions are all looked up by it.
            int id = new IdTableService().GetLastIdTable().CounterNumber;
            Assert.Equal("1 High Street", Address(id).Addr1);
            Assert.Equal("Check In", Address(id).JobType);
            // A true result shows the save also wrote property info for this report, not only its
            // address.
            Assert.True(new ReportService().GetIdByPropInfo(id));
            Assert.Equal("Yes", new ReportService().GetAdditionalQuesByInventoryId(id).EvidenceofPets);
        }

        [Fact]
        public async Task EmptyPostcodeIsRefusedAndNothingIsSaved()
        {
            var page = OpenReportType(await OpenNewReport(), "Inventory");
            // A postcode of one space is expected to be refused like an empty one; the zero
            // address count below shows the refusal comes before anything is written.
            FillAddress(page, postcode: " ");
            await HostApp.Tap(page, "btnSave");
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(ResourceMessage.requiredPostcode)));
            Assert.Equal(0, App.dbConn.ExecuteScalar<int>("select count(*) from address"));
        }

        [Fact]
        public async Task ReportFromTemplateCopiesTheTemplatesRoomsItemsAndSoc()
        {
            var tabs = await OpenNewReport();
            // Switches to the template tab; the template lists live on tabs.templatePage, not on
            // the type page that OpenReportType uses.
            await HostApp.Tap(tabs, "BtnTemplateType");
            var templates = tabs.templatePage.FindByName<ListView>("flvinventroyReport");
            templates.NotifyRowTapped(0, null);
            // The option popup is matched by its type name; its second menu row is the Check In
            // option.
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.GetType().Name == "RoomOptionMenuPopupPage"));
            await HostApp.Tap(((ViewCell)HostApp.CurrentPage.FindByName<ListView>("flvMenu").TemplatedItems[1]).View); // Check In
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is AddNewReportPage));
            var page = HostApp.CurrentPage;
            FillAddress(page);
            await HostApp.Tap(page, "btnSave");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is InventoryReportPage));

            // The expected rooms and the counts of 5 invdata rows and 2 socdata rows come from
            // what the first template holds, so changing that template changes these numbers.
            int id = new IdTableService().GetLastIdTable().CounterNumber;
            var rooms = new ReportService().GetAllInvRoomsByInvId(id).Select(r => r.RoomLabel).ToList();
            Assert.Contains("Kitchen", rooms);
            Assert.Contains("Key Exchange", rooms);
            Assert.Equal(5, App.dbConn.ExecuteScalar<int>("select count(*) from invdata where InventoryID = ?", id));
            Assert.Equal(2, App.dbConn.ExecuteScalar<int>("select count(*) from socdata where InventoryID = ?", id));
        }

        [Fact]
        public async Task ReportFromInspectionTemplateWritesTheFieldsOfTheChosenLayout()
        {
            var tabs = await OpenNewReport();
            await HostApp.Tap(tabs, "BtnTemplateType");
            // The first inspection template leads to a layout picker instead of the option popup
            // that inventory templates open.
            tabs.templatePage.FindByName<ListView>("flvInspectionReport").NotifyRowTapped(0, null);
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is LayoutPage));
            ((ListView)((LayoutPage)HostApp.CurrentPage).Content).NotifyRowTapped(2, null); // Layout3: condition, comments, recommendations
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is AddNewReportPage));
            var page = HostApp.CurrentPage;
            FillAddress(page);
            await HostApp.Tap(page, "btnSave");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is InventoryReportPage));

            // With the third layout the report is expected to get three headers of template type 4
            // with three fields each, and nine InspectionItem rows in all.
            int id = new IdTableService().GetLastIdTable().CounterNumber;
            Assert.Equal(3, App.dbConn.ExecuteScalar<int>("select count(*) from InspectionItemHeader where ReportID = ? and TemplateTypeNumber = 4 and FieldCount = 3", id));
            Assert.Equal(9, App.dbConn.ExecuteScalar<int>("select count(*) from InspectionItem where ReportID = ?", id));
        }

        [Fact]
        public async Task PropertyPhotosAreListedApartAndDeletedFromThePhotoPopup()
        {
            var tabs = await OpenNewReport();
            // Turns the custom camera setting on after the app has started and before the
            // report-type page is opened.
            new SettingsService().UpdateSettings(new settings { sName = "UseCustomCamera", sValue = "1" });
            var page = OpenReportType(tabs, "Inventory");
            FillAddress(page);
            // Two Next taps move the form on past its first steps before any camera button is
            // used.
            await HostApp.Tap(page, "btnNext");
            await HostApp.Tap(page, "btnNext");
            // A blank 40 by 30 bitmap encoded as JPEG at quality 90 serves as the photo file; it
            // is queued on HostApp.Photos to be returned when the camera is next used.
            string photo = Path.Combine(HostApp.DataDir, "front.jpg");
            using (var bitmap = new SKBitmap(40, 30))
                File.WriteAllBytes(photo, SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 90).ToArray());
            HostApp.Photos.Enqueue(photo);
            await HostApp.Tap(page, "btnFOPCamera");

            // The report id is read only after the first camera tap; the photo is then looked up
            // under it as the Front of Property item, with one room entry of that name.
            int id = new IdTableService().GetLastIdTable().CounterNumber;
            Assert.True(HostApp.WaitUntil(() => new ReportService().GetAllPhotoByItemId(id, "Front of Property").Count == 1));
            Assert.Equal(1, new ReportService().GetInvRoomsCount(id, "Front of Property"));

            // The front grid is rebuilt on each reload: a second photo shows two images with their
            // checkboxes, and deleting the checked one leaves one.
            var grid = page.FindByName<Grid>("grdFOPPhotos");
            HostApp.Photos.Enqueue(photo);
            await HostApp.Tap(page, "btnFOPCamera");
            Assert.True(HostApp.WaitUntil(() => new ReportService().GetAllPhotoByItemId(id, "Front of Property").Count == 2));
            Assert.True(HostApp.WaitUntil(() => grid.Children.Count == 4), grid.Children.Count.ToString());
            // Ticking the first checkbox marks one of the two front photos for the delete that
            // follows.
            grid.Children.OfType<CheckBox>().First().IsChecked = true;
            await HostApp.Tap(page, "frmDeletePhoto");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is DeleteConfirmationPopupPage));
            await HostApp.Tap(HostApp.CurrentPage, "btnYes");
            Assert.True(HostApp.WaitUntil(() => new ReportService().GetAllPhotoByItemId(id, "Front of Property").Count == 1));
            // Two children remain, the image and checkbox of the one photo left.
            Assert.True(HostApp.WaitUntil(() => grid.Children.Count == 2), grid.Children.Count.ToString());

            // Deleting every rear photo leaves its grid empty.
            var rear = page.FindByName<Grid>("grdROPPhotos");
            HostApp.Photos.Enqueue(photo);
            await HostApp.Tap(page, "btnROPCamera");
            // Unlike the front grid, the rear grid is expected to hold a single child for its one
            // photo.
            Assert.True(HostApp.WaitUntil(() => rear.Children.Count == 1), rear.Children.Count.ToString());
            // Select all ticks each rear photo, so the delete that follows removes all of them.
            await HostApp.Tap(page, "stkROPSelectAll");
            await HostApp.Tap(page, "frmROPDeletePhoto");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is DeleteConfirmationPopupPage));
            await HostApp.Tap(HostApp.CurrentPage, "btnYes");
            Assert.True(HostApp.WaitUntil(() => new ReportService().GetAllPhotoByItemId(id, "Rear of Property").Count == 0));
            Assert.True(HostApp.WaitUntil(() => rear.Children.Count == 0), rear.Children.Count.ToString());

            // A front cover photo is listed in the front cover list only.
            HostApp.Photos.Enqueue(photo);
            await HostApp.Tap(page, "btnFCPCamera");
            // The overload with 0 lists front cover photos; the two-argument call still finds only
            // the front photo left from before, so the cover photo is not counted there.
            Assert.True(HostApp.WaitUntil(() => new ReportService().GetAllPhotoByItemId(id, "Front of Property", 0).Count == 1));
            Assert.Single(new ReportService().GetAllPhotoByItemId(id, "Front of Property"));

            // Its photo page opens the photo in the popup, whose Delete removes it.
            await HostApp.Tap(((StackLayout)page.FindByName<Button>("btnFCPCamera").Parent).Children.OfType<Button>().Single(b => b.Text == "Photos"));
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is ReportPhotoPage));
            var list = Ui.Find<DLToolkit.Forms.Controls.FlowListView>(HostApp.CurrentPage, "flvItemPhotos");
            Assert.True(HostApp.WaitUntil(() => list.FlowItemsSource?.Count == 1));
            // A tile is built from the list's column template and bound to the one photo, then
            // tapped, in place of tapping a rendered cell.
            var tile = (View)list.FlowColumnTemplate.CreateContent();
            tile.BindingContext = list.FlowItemsSource[0];
            await HostApp.Tap(tile);
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is Views.Popup.NewReport.ReportPhotoPopupPage));
            var carousel = HostApp.CurrentPage.FindByName<CarouselView.FormsPlugin.Abstractions.CarouselViewControl>("cvReportPhotos");
            // The Yes answer is queued before the delete tap, for the question the delete is
            // expected to ask.
            HostApp.Answers.Enqueue("Yes");
            // Delete is tapped on a fresh instance of the carousel's item template.
            await HostApp.Tap(((View)carousel.ItemTemplate.CreateContent()).FindByName<Image>("btnDelete"));
            // Only the front cover photo is removed; the front photo left earlier remains.
            Assert.True(HostApp.WaitUntil(() => new ReportService().GetAllPhotoByItemId(id, "Front of Property", 0).Count == 0));
            Assert.Single(new ReportService().GetAllPhotoByItemId(id, "Front of Property"));
        }
    }
}
