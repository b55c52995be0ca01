/*
 * Tests the report screen and the pages reached from it, starting the host on a new data directory
 * and building reports, rooms and items directly through the app's services rather than through
 * the UI. The reportId field links the helpers: OpenReport or the test itself sets it, then
 * ShowReport, SaveItem, Rooms and Items all act on it, so it must be set before any of them is
 * called. Pages are driven through named XAML elements, through private fields of code-built pages
 * found by Field, or through tappable views found by their label text. Outcomes are read back
 * through the app's services, its database or the files it writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using SkiaSharp;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Host;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Camera;
using TheInventoryManager.Views.NewReport;
using TheInventoryManager.Views.NewReport.MenuOptions;
using TheInventoryManager.Views.NewReport.Room;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.Room;
using Xamarin.Forms;
using Xunit;

namespace TheInventoryManager.Tests
{
    /// <summary>The report screen: rooms, items, item photos and the review, from the Host's start.</summary>
    public class RoomsTests
    {
        /// <summary>
        /// Id of the report under test; xUnit makes a new instance of the class for each test, so
        /// each test sets its own value.
        /// </summary>
        int reportId;

        /// <summary>Starts the app, makes an Inventory report with these rooms through the app's services and
        /// opens its report screen as the app does once a report is made.</summary>
        InventoryReportPage OpenReport(params string[] rooms)
        {
            // Starts the host on the directory NewDataDir returns before any service is used.
            HostApp.Start(ShellTests.NewDataDir());
            // The id InsertAddress returns, not the InventoryID set on the address, is what every
            // helper uses from here on.
            reportId = new ReportService().InsertAddress(new address { InventoryID = 7, Addr1 = "1 High Street", JobType = "Inventory" });
            return ShowReport(rooms);
        }

        InventoryReportPage ShowReport(params string[] rooms)
        {
            // Rooms get orders from 1 in the order given, so ShowReport("Kitchen", "Bedroom")
            // gives Kitchen:1,Bedroom:2.
            for (int i = 0; i < rooms.Length; i++)
                new RoomService().SaveInvRooms(new invrooms { InventoryID = reportId, RoomName = rooms[i], RoomLabel = rooms[i], RoomOrder = i + 1 });
            // The report page is built directly and shown as the master page's detail, in place of
            // navigating to it from a saved report.
            var page = new InventoryReportPage(reportId, "Inventory", 1001, "Layout1", false);
            Common.MasterPage.Detail = new NavigationPage(page);
            // Tests only go on once the add-room tile is visible on the new page.
            Assert.True(HostApp.WaitUntil(() => page.FindByName<Grid>("grdAddRoom").IsVisible));
            return page;
        }

        int SaveItem(string room, string item)
        {
            var service = new SectionItemService();
            // The new item's id is one more than what GetItemIdByInvData returns for the report;
            // it is returned so tests can attach photos or actions to the item.
            int id = service.GetItemIdByInvData(reportId) + 1;
            // Items are saved in the Fixtures section with condition Good and a sortable "s"
            // timestamp such as 2000-01-31T09:05:00; the copy-room test checks that this condition
            // is dropped.
            service.SaveItemInvData(new invdata { InventoryID = reportId, item_id = id, RoomName = room, RoomLabel = room, SectionName = "Fixtures", TypeName = "room", ItemName = item, Condition = "Good", DateTimeAdded = DateTime.Now.ToString("s") });
            return id;
        }

        /// <summary>
        /// Joins the rooms as label:order pairs in the order GetAllInvRoomOrders gives, e.g.
        /// Lounge:1,Bedroom 1:2, so one string comparison checks both names and order.
        /// </summary>
        string Rooms() => string.Join(",", new RoomService().GetAllInvRoomOrders(reportId).Select(r => r.RoomLabel + ":" + r.RoomOrder));
        List<invdata> Items(string room) => new RoomService().GetAllInvDataByInvId(reportId, room);

        static T Top<T>() where T : Page
        {
            // The failure message names the page actually on top when the wait gives up.
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is T), "shown: " + HostApp.CurrentPage);
            return (T)HostApp.CurrentPage;
        }

        /// <summary>An element of a page built in code (no XAML name scope).</summary>
        static T Field<T>(object page, string name)
        {
            // GetField with NonPublic does not return private fields declared on a base class, so
            // the search climbs BaseType until it reaches the type that declares the field.
            var type = page.GetType();
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
                type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
        }

        /// <summary>
        /// Lists an element and then all its logical descendants depth first, each parent before
        /// its children, which is what lets Tappable pick the outermost match.
        /// </summary>
        static IEnumerable<Element> Descendants(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Descendants));

        /// <summary>The outermost tappable view showing this text (a code-built row or menu entry).</summary>
        static View Tappable(Element root, string text) => Descendants(root).OfType<View>().First(v => v.GestureRecognizers.Count > 0
            && Descendants(v).OfType<Label>().Any(l => l.Text == text));

        /// <summary>Taps the entry of the option popup on top.</summary>
        static Task Choose(string option)
        {
            // The popup on top must have a flvMenu list whose items are the option strings; the
            // option's index picks the templated cell to tap.
            var list = Top<Rg.Plugins.Popup.Pages.PopupPage>().FindByName<ListView>("flvMenu");
            int row = list.ItemsSource.Cast<object>().ToList().IndexOf(option);
            return HostApp.Tap(((ViewCell)list.TemplatedItems[row]).View);
        }

        static Task RoomMenu(InventoryReportPage report, string room, string option)
        {
            var list = report.FindByName<ListView>("flvRooms");
            // Waits for the room to appear in the list before its row index is looked up.
            Assert.True(HostApp.WaitUntil(() => list.ItemsSource.Cast<invrooms>().Any(r => r.RoomLabel == room)));
            // Tapping a room's row opens its option menu, which Choose then answers.
            list.NotifyRowTapped(list.ItemsSource.Cast<invrooms>().ToList().FindIndex(r => r.RoomLabel == room), null);
            return Choose(option);
        }

        [Fact]
        public async Task AddRoomSavesNumberedLabelsAfterTheLastRoom()
        {
            // Lounge takes order 1, so the new bedrooms are expected after it.
            var report = OpenReport("Lounge");
            await HostApp.Tap(report, "grdAddRoom");
            var addRoom = Top<AddRoomPage>();
            var list = addRoom.FindByName<ListView>("flvRooms");
            int bedroom = list.ItemsSource.Cast<rooms>().ToList().FindIndex(r => r.RoomName == "Bedroom");
            // Each tap on the Bedroom row's plus button adds one more bedroom to save; two taps
            // give Bedroom 1 and Bedroom 2.
            var plus = list.TemplatedItems[bedroom].FindByName<Button>("btnPlus");
            await HostApp.Tap(plus);
            await HostApp.Tap(plus);
            await HostApp.Tap(addRoom, "btnSaveRooms");
            // The existing room keeps order 1 and the new ones take 2 and 3 with numbered labels.
            Assert.True(HostApp.WaitUntil(() => Rooms() == "Lounge:1,Bedroom 1:2,Bedroom 2:3"), Rooms());
        }

        [Fact]
        public async Task AddRoomSkipsEveryLabelAlreadyTaken()
        {
            HostApp.Start(ShellTests.NewDataDir());
            reportId = new ReportService().InsertAddress(new address { InventoryID = 7, Addr1 = "1 High Street", JobType = "Inventory" });
            // With Bedroom 4 and Bedroom 3 taken, one plus is expected to give Bedroom 5: a label
            // from the bedroom count (3) or from the last row's number plus one (4) would clash.
            new RoomService().SaveInvRooms(new invrooms { InventoryID = reportId, RoomName = "Bedroom", RoomLabel = "Bedroom 4", RoomOrder = 1 });
            new RoomService().SaveInvRooms(new invrooms { InventoryID = reportId, RoomName = "Bedroom", RoomLabel = "Bedroom 3", RoomOrder = 2 });
            // ShowReport gets no rooms here because the two bedrooms are saved above with their
            // own labels.
            var report = ShowReport();
            await HostApp.Tap(report, "grdAddRoom");
            var addRoom = Top<AddRoomPage>();
            var list = addRoom.FindByName<ListView>("flvRooms");
            int bedroom = list.ItemsSource.Cast<rooms>().ToList().FindIndex(r => r.RoomName == "Bedroom");
            await HostApp.Tap(list.TemplatedItems[bedroom].FindByName<Button>("btnPlus"));
            await HostApp.Tap(addRoom, "btnSaveRooms");
            Assert.True(HostApp.WaitUntil(() => Rooms() == "Bedroom 4:1,Bedroom 3:2,Bedroom 5:3"), Rooms());
        }

        [Fact]
        public async Task ReviewWithNoRoomIsRefused()
        {
            var report = OpenReport();
            // With no room saved, the review is refused with the at-least-one-room message and the
            // report page stays on top.
            await HostApp.Tap(report, "grdReview");
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(ResourceMessage.atleastOneRoom)));
            Assert.Same(report, HostApp.CurrentPage);
        }

        [Fact]
        public async Task CopyRoomCopiesTheTickedItemsWithoutTheirCondition()
        {
            var report = OpenReport("Kitchen", "Bedroom");
            SaveItem("Kitchen", "Door");
            // The Kitchen's menu opens the copy page, which is built in code, so its controls are
            // reached through Field and Tappable.
            await RoomMenu(report, "Kitchen", "Copy Room");
            var copy = Top<CopyRoomPage>();
            await HostApp.Tap(Tappable(copy, "Select Room"));
            // Picks Bedroom from the option popup that Select Room opens, as the room to copy
            // into.
            await Choose("Bedroom");
            await HostApp.Tap(Field<Button>(copy, "btnNext"));
            // Ticks the last checkbox shown on the contents step; Door is the only item in the
            // Kitchen.
            Descendants(Field<StackLayout>(copy, "grdContents")).OfType<CheckBox>().Last().IsChecked = true;
            // Tapping Include Condition toggles that option; the assertions below expect the copy
            // to arrive without the Good condition.
            await HostApp.Tap(Tappable(copy, "Include Condition"));
            await HostApp.Tap(Field<Button>(copy, "btnCopy"));
            Assert.True(HostApp.WaitUntil(() => Items("Bedroom").Count == 1));
            Assert.Equal("Door", Items("Bedroom")[0].ItemName);
            // IsNullOrEmpty accepts either a null or an empty condition on the copied item.
            Assert.True(string.IsNullOrEmpty(Items("Bedroom")[0].Condition));
        }

        [Fact]
        public async Task RenameRoomRelabelsTheRoomAndItsItems()
        {
            var report = OpenReport("Kitchen");
            SaveItem("Kitchen", "Door");
            await RoomMenu(report, "Kitchen", "Rename Room");
            var rename = Top<RenameRoomPopupPage>();
            rename.FindByName<Entry>("txtRenameRoom").Text = "Galley";
            await HostApp.Tap(rename, "btnSave");
            // The single room, relabelled Galley, keeps order 1, and the Door item is then found
            // under the new label.
            Assert.True(HostApp.WaitUntil(() => Rooms() == "Galley:1"), Rooms());
            Assert.Single(Items("Galley"));
        }

        [Fact]
        public async Task DeleteRoomAsksThenRemovesTheRoomItsItemsAndPhotos()
        {
            var report = OpenReport("Kitchen", "Bedroom");
            int door = SaveItem("Kitchen", "Door");
            // A one-byte photo on Door shows that deleting the room also removes the photos of its
            // items.
            new SectionItemService().InsertRoomItemPhoto(new invphoto { InventoryID = reportId, item_id = door, itemPhoto = new byte[] { 1 } });
            await RoomMenu(report, "Kitchen", "Delete Room");
            await HostApp.Tap(Top<DeleteConfirmationPopupPage>(), "btnYes");
            // Bedroom keeps order 2: the delete is expected not to renumber the rooms left.
            Assert.True(HostApp.WaitUntil(() => Rooms() == "Bedroom:2"), Rooms());
            Assert.Empty(Items("Kitchen"));
            Assert.Empty(new SectionItemService().GetAllItemPhotoByItemId(reportId, door));
        }

        [Fact]
        public async Task RoomOrderMovesTheChosenRoomUp()
        {
            var report = OpenReport("Kitchen", "Bedroom", "Lounge");
            await HostApp.Tap(report, "grdMenu");
            // Room Order sits in the menu popup that the grdMenu tap opens and is found by its
            // label text.
            await HostApp.Tap(Tappable(Top<Rg.Plugins.Popup.Pages.PopupPage>(), "Room Order"));
            var order = Top<RoomOrderPage>();
            // Selecting the last room, Lounge, and moving it up once swaps it with Bedroom, giving
            // Kitchen:1,Lounge:2,Bedroom:3.
            Field<ListView>(order, "lstOrder").SelectedItem = Field<ListView>(order, "lstOrder").ItemsSource.Cast<invrooms>().Last();
            await HostApp.Tap(Field<Button>(order, "btnUp"));
            await HostApp.Tap(Field<Button>(order, "btnSave"));
            Assert.True(HostApp.WaitUntil(() => Rooms() == "Kitchen:1,Lounge:2,Bedroom:3"), Rooms());
        }

        [Fact]
        public async Task AddItemSavesDescriptionColourConditionAndACameraPhoto()
        {
            var report = OpenReport("Bedroom");
            await RoomMenu(report, "Bedroom", "Add Items");
            var item = Top<AddItemPage>();
            // Section and type are set through the pickers' selected items, before the name and
            // condition are typed.
            item.FindByName<Picker>("drpSection").SelectedItem = "Flooring";
            item.FindByName<Picker>("drpType").SelectedItem = "room";
            item.FindByName<Editor>("txtItemName").Text = "Carpet";
            item.FindByName<Editor>("txtCondition").Text = "Good";
            // The colour comes from an option popup; the wait checks that the chosen name lands in
            // the colour entry.
            await HostApp.Tap(item, "btnColour");
            await Choose("Grey");
            Assert.True(HostApp.WaitUntil(() => item.FindByName<Entry>("txtColour").Text == "Grey"));
            await HostApp.Tap(item, "btnPhotos");
            // The Camera answer is queued before the toolbar item is activated, for the source
            // question it is expected to ask.
            HostApp.Answers.Enqueue("Camera");
            ((IMenuItemController)Top<AddItemPhotoPage>().FindByName<ToolbarItem>("btnGetPoto")).Activate();
            var camera = Top<AddItemCamera>();
            // A capture that ends without a photo gives the shutter back.
            camera.FindByName<ExtCameraView>("Camera").SetCaptureProcess(false);
            camera.FindByName<ExtCameraView>("Camera").Cancel();
            Assert.True(camera.FindByName<Image>("btnTakePhoto").IsEnabled);
            // A blank 40 by 30 JPEG at quality 80 is handed to the camera as its photo result.
            using (var bitmap = new SKBitmap(40, 30))
                camera.FindByName<ExtCameraView>("Camera").SetPhotoResult(SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 80).ToArray());
            // Single fails unless exactly one Bedroom item exists after the photo result; its four
            // fields must match what was entered.
            var saved = Items("Bedroom").Single();
            Assert.Equal(("Flooring", "Carpet", "Grey", "Good"), (saved.SectionName, saved.ItemName, saved.Colour, saved.Condition));
            // The photo is looked up under the saved item's item_id.
            Assert.True(HostApp.WaitUntil(() => new SectionItemService().GetPhotoByInvId(reportId, saved.item_id).Count == 1));
            // Going back must also show the photo in the item's photo list.
            await HostApp.Tap(camera, "stkBack");
            var photos = Top<AddItemPhotoPage>().FindByName<DLToolkit.Forms.Controls.FlowListView>("flvItemPhotos");
            Assert.True(HostApp.WaitUntil(() => photos.FlowItemsSource.Count == 1));
        }

        [Fact]
        public async Task CleaningActionSaveShowsNoError()
        {
            var report = OpenReport("Kitchen");
            int door = SaveItem("Kitchen", "Door");
            // The item is opened from the review page by tapping the row that shows its name.
            await HostApp.Tap(report, "grdReview");
            await HostApp.Tap(Tappable(Field<StackLayout>(Top<ReviewPage>(), "stViews"), "Door"));
            await HostApp.Tap(Top<AddItemPage>(), "btnCleaning");
            var cleaning = Top<Views.Popup.CleaningAndMaintenance.CleanSchedulePopupPage>();
            cleaning.FindByName<Editor>("txtNotes").Text = "Clean the oven";
            await HostApp.Tap(cleaning, "btnSave");
            // The action kind is given as CleaningSchedule, cast to the int the service takes.
            Assert.True(HostApp.WaitUntil(() => new ActionService().GetActionByItemId(reportId, door, (int)BasicDictionaryType.CleaningSchedule) != null));
            // Messages must not gain the default NullReferenceException text within one second;
            // WaitUntil returning false is the pass here.
            Assert.False(HostApp.WaitUntil(() => HostApp.Messages.Contains(new NullReferenceException().Message), 1000));
        }

        /// <summary>The new-report page made before stays subscribed to "Photos": the item's gallery photo is its alone.</summary>
        [Fact]
        public async Task GalleryPhotoOfAnItemInANewReportGoesOnlyToTheItem()
        {
            // The report is first made through the new-report page, so that page exists while the
            // item's photo is added.
            var made = NewReportTests.OpenReportType(await NewReportTests.OpenNewReport(), "Inventory");
            NewReportTests.FillAddress(made);
            await HostApp.Tap(made, "btnSave");
            Top<InventoryReportPage>();
            // The made report's id is read from the id table, and ShowReport then shows its screen
            // with a Kitchen room.
            reportId = new IdTableService().GetLastIdTable().CounterNumber;
            var report = ShowReport("Kitchen");
            int door = SaveItem("Kitchen", "Door");
            await HostApp.Tap(report, "grdReview");
            await HostApp.Tap(Tappable(Field<StackLayout>(Top<ReviewPage>(), "stViews"), "Door"));
            await HostApp.Tap(Top<AddItemPage>(), "btnPhotos");
            string photo = System.IO.Path.Combine(HostApp.DataDir, "door.jpg");
            using (var bitmap = new SKBitmap(40, 30))
                System.IO.File.WriteAllBytes(photo, SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 80).ToArray());
            HostApp.Photos.Enqueue(photo);
            // Both the file and the Gallery answer are queued before the toolbar item is
            // activated.
            HostApp.Answers.Enqueue("Gallery");
            ((IMenuItemController)Top<AddItemPhotoPage>().FindByName<ToolbarItem>("btnGetPoto")).Activate();
            Assert.True(HostApp.WaitUntil(() => new SectionItemService().GetPhotoByInvId(reportId, door).Count == 1));
            // A report holding only Door and only Kitchen shows that the photo made no extra item
            // or room.
            Assert.Equal("Door", string.Join(",", App.dbConn.Query<invdata>("select * from invdata where InventoryID = ?", reportId).Select(i => i.ItemName)));
            Assert.Equal("Kitchen", string.Join(",", App.dbConn.Query<invrooms>("select * from invrooms where InventoryID = ?", reportId).Select(r => r.RoomLabel)));
        }

        [Fact]
        public async Task ReviewOpensAnItemForEditing()
        {
            var report = OpenReport("Kitchen");
            SaveItem("Kitchen", "Door");
            await HostApp.Tap(report, "grdReview");
            await HostApp.Tap(Tappable(Field<StackLayout>(Top<ReviewPage>(), "stViews"), "Door"));
            var item = Top<AddItemPage>();
            item.FindByName<Entry>("txtColour").Text = "White";
            await HostApp.Tap(item, "btnSave");
            Assert.True(HostApp.WaitUntil(() => Items("Kitchen").Single().Colour == "White"));
        }

        [Fact]
        public async Task PhotoMovesToTheItemPickedForIt()
        {
            var report = OpenReport("Kitchen");
            int door = SaveItem("Kitchen", "Door"), window = SaveItem("Kitchen", "Window");
            new SectionItemService().InsertRoomItemPhoto(new invphoto { InventoryID = reportId, item_id = door, itemPhoto = new byte[] { 1 } });
            new SectionItemService().InsertRoomItemPhoto(new invphoto { InventoryID = reportId, item_id = door, itemPhoto = new byte[] { 2 } });
            await HostApp.Tap(report, "grdReview");
            await HostApp.Tap(Tappable(Field<StackLayout>(Top<ReviewPage>(), "stViews"), "Door"));
            await HostApp.Tap(Top<AddItemPage>(), "btnPhotos");
            var list = Top<AddItemPhotoPage>().FindByName<DLToolkit.Forms.Controls.FlowListView>("flvItemPhotos");
            // The popup opens on the first photo; position 1 is the second one, whose single byte
            // is 2, as the stored file shows below.
            list.FlowPerformTap(list, list.FlowItemsSource[0]);
            var carousel = Top<Views.Popup.Add_Room_Items.AddItemPhotoPopupPage>().FindByName<CarouselView.FormsPlugin.Abstractions.CarouselViewControl>("MainCarouselView");
            // After a swipe, storing on the phone stores the photo shown, not the one first opened.
            carousel.Position = 1;
            // The store button is tapped on a fresh template instance; the popup is expected to
            // store the photo at the carousel's current position.
            await HostApp.Tap(((View)carousel.ItemTemplate.CreateContent()).FindByName<Image>("btnStorePhone"));
            // Stored photos are looked for under files/Pictures/TimPhotos in the data directory,
            // and the wait ends once a non-empty file is there.
            string pictures = System.IO.Path.Combine(HostApp.DataDir, "files", "Pictures", "TimPhotos");
            Assert.True(HostApp.WaitUntil(() => System.IO.Directory.Exists(pictures) && System.IO.Directory.GetFiles(pictures).Any(f => new System.IO.FileInfo(f).Length > 0)));
            // The one file holds the single byte 2, the content of the second photo.
            Assert.Equal(new byte[] { 2 }, System.IO.File.ReadAllBytes(System.IO.Directory.GetFiles(pictures).Single()));

            // Reopening the popup gives a fresh carousel to take the move button from.
            list.FlowPerformTap(list, list.FlowItemsSource[0]);
            carousel = Top<Views.Popup.Add_Room_Items.AddItemPhotoPopupPage>().FindByName<CarouselView.FormsPlugin.Abstractions.CarouselViewControl>("MainCarouselView");
            await HostApp.Tap(((View)carousel.ItemTemplate.CreateContent()).FindByName<Image>("btnMovePhoto"));
            var move = Top<Views.Popup.MovePhotos.MoveItemPhotosPopup>();
            // Row 0 is Kitchen, the only room, whose items include Window.
            move.FindByName<ListView>("flvRooms").NotifyRowTapped(0, null);
            await HostApp.Tap(Tappable(move, "Window"));
            // The move counts as done once one photo is listed under Window.
            Assert.True(HostApp.WaitUntil(() => new SectionItemService().GetPhotoByInvId(reportId, window).Count == 1));
        }

        [Fact]
        public async Task ReviewDeletesOnlyTheTickedItems()
        {
            var report = OpenReport("Kitchen");
            SaveItem("Kitchen", "Door");
            SaveItem("Kitchen", "Window");
            await HostApp.Tap(report, "grdReview");
            var review = Top<ReviewPage>();
            // The first delete tap only enters selection mode, which shows as the close button
            // appearing.
            await HostApp.Tap(Field<StackLayout>(review, "btnDeleteItem"));
            Assert.True(HostApp.WaitUntil(() => Field<StackLayout>(review, "btnClose").IsVisible));
            // Tapping Door in selection mode ticks it; the second delete tap then asks for
            // confirmation.
            await HostApp.Tap(Tappable(Field<StackLayout>(review, "stViews"), "Door"));
            await HostApp.Tap(Field<StackLayout>(review, "btnDeleteItem"));
            await HostApp.Tap(Top<DeleteConfirmationPopupPage>(), "btnYes");
            // Window, left unticked, must be the only item left.
            Assert.True(HostApp.WaitUntil(() => Items("Kitchen").Count == 1));
            Assert.Equal("Window", Items("Kitchen")[0].ItemName);
        }
    }
}
