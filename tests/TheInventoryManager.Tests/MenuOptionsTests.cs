/*
 * Exercises each option of the report screen's menu inside the Host. OpenReport starts the app,
 * stores a Check In report with any given rooms and shows its report screen; Menu then taps
 * grdMenu and the entry with the option's label, and waits for the option's page. Views without
 * names are reached by walking the logical tree, by label text (Tappable), by the method name of
 * their tap handler (ByHandler) or as the long-press grid of a list row (Pressed). Prompts are
 * answered ahead through HostApp.Answers, gallery picks through HostApp.Photos, and saved values
 * are checked through the services that store them. GalleryPhoto is internal, so InspectionTests
 * reuses it.
 */
using System;
using System.Collections;
using System.IO;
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
using TheInventoryManager.Views.NewReport;
using TheInventoryManager.Views.NewReport.MenuOptions;
using TheInventoryManager.Views.NewReport.MenuOptions.Certificate;
using Xamarin.Forms;
using Xunit;

namespace TheInventoryManager.Tests
{
    /// <summary>The report menu's options (meters, keys, alarms, certificates, SOC, FHH, HHSRS, portable
    /// appliances), each opened from the report screen's menu after the Host's start.</summary>
    public class MenuOptionsTests
    {
        /// <summary>
        /// Set by OpenReport and read by the assertions and the pages built later.
        /// </summary>
        int reportId;
        /// <summary>
        /// The report screen that Menu opens its menu from.
        /// </summary>
        InventoryReportPage report;

        /// <summary>
        /// Each room is stored with RoomOrder 1 before the report screen is built, so the screen
        /// lists them once it has loaded.
        /// </summary>
        void OpenReport(params string[] rooms)
        {
            HostApp.Start(ShellTests.NewDataDir());
            reportId = new ReportService().InsertAddress(new address { InventoryID = 9, Addr1 = "2 Low Road", JobType = "Check In" });
            foreach (var room in rooms)
                new RoomService().SaveInvRooms(new invrooms { InventoryID = reportId, RoomName = room, RoomLabel = room, RoomOrder = 1 });
            // The page's job type matches the stored "Check In" report.
            report = new InventoryReportPage(reportId, "Check In", 1001, "Layout1", false);
            Common.MasterPage.Detail = new NavigationPage(report);
        }

        /// <summary>Report menu → option; waits for its page.</summary>
        async Task<T> Menu<T>(string option) where T : Page
        {
            await HostApp.Tap(report, "grdMenu");
            // The menu entry is found by its label on whatever page is on top after the menu
            // opens.
            await HostApp.Tap(Tappable(Top<Page>(), option));
            return Top<T>();
        }

        /// <summary>
        /// Polls until the current page is a T; on timeout the message names the page shown.
        /// </summary>
        static T Top<T>() where T : Page
        {
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is T), "shown: " + HostApp.CurrentPage);
            return (T)HostApp.CurrentPage;
        }

        /// <summary>
        /// Depth-first walk of the logical tree, parents before children, starting with e.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Element> Descendants(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Descendants));

        /// <summary>
        /// Because parents come before children, Last picks the innermost tappable view holding the
        /// label; of two entries with the same text, the later one wins.
        /// </summary>
        static View Tappable(Element root, string text) => Descendants(root).OfType<View>().Last(v => v.GestureRecognizers.Count > 0
            && Descendants(v).OfType<Label>().Any(l => l.Text == text));

        /// <summary>The unnamed view whose tap gesture runs this handler.</summary>
        static View ByHandler(Element root, string handler) => Descendants(root).OfType<View>().First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>()
            .Any(t => (typeof(TapGestureRecognizer).GetField("Tapped", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t) as Delegate)?.Method.Name == handler));

        /// <summary>Taps the entry of the list popup on top.</summary>
        static Task Choose(string option)
        {
            // Waits until the page on top holds the flvMenu list, since the popup appears
            // asynchronously.
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.FindByName<ListView>("flvMenu") != null));
            // A cell is built from the list's template and bound to the option string, so the tap
            // runs with option as the row's data without searching ItemsSource.
            var cell = (ViewCell)HostApp.CurrentPage.FindByName<ListView>("flvMenu").ItemTemplate.CreateContent();
            cell.BindingContext = option;
            return HostApp.Tap(cell.View);
        }

        /// <summary>
        /// A null or non-enumerable source counts as 0; a list of three rows gives 3.
        /// </summary>
        static int Count(object source) => (source as IEnumerable)?.Cast<object>().Count() ?? 0;

        /// <summary>
        /// True once the app has shown this message text through the Host.
        /// </summary>
        static bool Shown(string message) => HostApp.Messages.Contains(message);

        /// <summary>A photo in the phone's gallery, handed over on the next gallery pick.</summary>
        internal static void GalleryPhoto()
        {
            // A new Guid name in the data directory keeps two queued photos from overwriting each
            // other.
            var path = Path.Combine(HostApp.DataDir, Guid.NewGuid() + ".jpg");
            // An 8 by 8 bitmap is encoded as JPEG at quality 80 and written to the file.
            using (var bitmap = new SKBitmap(8, 8))
            using (var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 80))
                File.WriteAllBytes(path, data.ToArray());
            // The path is queued for the next gallery pick, and App.isGallaryPhoto is raised with
            // it.
            HostApp.Photos.Enqueue(path);
            App.isGallaryPhoto = true;
        }

        /// <summary>A checklist question of the template database, when the shipped template has none.</summary>
        static void TemplateQuestion(string category, int templateReportId)
        {
            // Does nothing when the template database already holds headers for the category, so
            // an existing question is used as is.
            if (new TemplateDbService().GetInspHeaderByCateName(category).Count > 0) return;
            // The header carries no ReportID; only its field row is tied to templateReportId,
            // which the callers pass as 0 or 8.
            App.dbConnTemplate.Insert(new InspectionItemHeader { InspectionCategoryName = category, ItemID = 1, ItemName = "Damp and mould", ItemPosition = 1, InspectionSectionPosition = 1, FieldCount = 1 });
            App.dbConnTemplate.Insert(new InspectionItem { ReportID = templateReportId, ItemID = 1, FieldName = "Comments", FieldType = 1, FieldAnswer = "" });
        }

        [Fact]
        public async Task MetersSaveReadingsAndAPhotoAndRefuseAnEmptyAccessibility()
        {
            OpenReport();
            // The dictionary entry supplies the "Electric" meter type that Choose picks from the
            // add popup.
            new DictionaryService().SaveSectionItems(new sectionitems { RoomName = "Meter Cupboard", SectionName = "Meter Readings", TypeName = "Electric", ItemName = "Reading" });
            var meters = await Menu<MeterePage>("Meters");
            await HostApp.Tap(meters, "btnAddMeter1");
            await Choose("Electric");
            await HostApp.Tap(meters, "btnSave1");
            // Saving without accessibility text shows requiredMeterAcc and stores nothing.
            Assert.True(HostApp.WaitUntil(() => Shown(ResourceMessage.requiredMeterAcc)));
            meters.FindByName<Entry>("txtIMA").Text = "Under the stairs";
            meters.FindByName<Entry>("txtReading").Text = "01234";
            GalleryPhoto();
            // The gallery pick stores the reading and the photo together.
            await HostApp.Tap(meters, "btnCameraGallary1");
            var service = new MeterService();
            // The photo is stored under the "Meter Details" section while the reading is stored
            // under "Meter Readings", both in the Meter Cupboard room.
            Assert.True(HostApp.WaitUntil(() => service.GetPhotoByInvId(reportId, "Meter Cupboard", "Meter Details", "Electric").Count == 1));
            Assert.Equal("01234", service.GetMeterByInvId(reportId, "Meter Cupboard", "Meter Readings", "Electric").ItemName);
            // Saving the meter also creates the Meter Cupboard room on the report.
            Assert.True(new SectionItemService().isExistRoom("Meter Cupboard", reportId));
            await meters.Navigation.PopAsync();
            // Reopening from the menu shows the saved accessibility text and the one photo.
            var again = await Menu<MeterePage>("Meters");
            Assert.Equal("Under the stairs", again.FindByName<Entry>("txtIMA").Text);
            Assert.True(HostApp.WaitUntil(() => Count(again.FindByName<DLToolkit.Forms.Controls.FlowListView>("flvMeteter_Photos").FlowItemsSource) == 1));
        }

        [Fact]
        public async Task KeyExchangeSavesAKeyWithCountPhotoAndLaterCommentAndRefusesAnEmptyDescription()
        {
            OpenReport();
            // The dictionary entry supplies the "Front Door" type offered when adding a key.
            new DictionaryService().SaveSectionItems(new sectionitems { RoomName = "Key Exchange", SectionName = "Key Exchange", TypeName = "Front Door", ItemName = "Yale key" });
            var keys = await Menu<KeyExchangePage>("Key Exchange");
            await HostApp.Tap(keys, "btnAdd");
            await Choose("Front Door");
            var key = Top<AddKeyExchangePage>();
            await HostApp.Tap(key, "btnSave");
            // Saving without a description shows requiredDescription and stays on the key page.
            Assert.True(HostApp.WaitUntil(() => Shown(ResourceMessage.requiredDescription)));
            key.FindByName<Entry>("txtDescription").Text = "Yale key";
            // The quantity button has no name; it is found by its tap handler and opens a list of
            // counts.
            await HostApp.Tap(ByHandler(key, "btnQty_Clicked"));
            await Choose("3");
            GalleryPhoto();
            await HostApp.Tap(key, "btnCameraGallary1");
            // The first stored key row of the Key Exchange room, or null before any save; it is
            // read fresh on each call.
            var saved = () => new SectionItemService().GetAllKeyData(reportId, "Key Exchange").FirstOrDefault();
            // The gallery pick saves the key first, so its photo can be stored under the key's
            // item_id.
            Assert.True(HostApp.WaitUntil(() => saved() != null && new SectionItemService().GetPhotoByInvId(reportId, saved().item_id).Count == 1));
            key.FindByName<Editor>("txtComments").Text = "Spare";
            await HostApp.Tap(key, "btnSave");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage == keys));
            // The later Save updates the same row, adding "Spare" as Notes while keeping the name
            // and quantity 3.
            Assert.Equal(("Yale key", 3, "Spare"), (saved().ItemName, saved().Qty, saved().Notes));
            Assert.True(HostApp.WaitUntil(() => Count(keys.FindByName<ListView>("flvKeysData").ItemsSource) == 1));
            keys.FindByName<ListView>("flvKeysData").NotifyRowTapped(0, null);
            // Tapping the row reopens the key with its stored quantity shown as "3".
            Assert.Equal("3", Top<AddKeyExchangePage>().FindByName<Label>("lblQty").Text);
        }

        [Fact]
        public async Task AlarmSavesItsRowsAndAPhotoAndRefusesAnEmptyLocation()
        {
            OpenReport();
            var alarms = await Menu<NewSmokeCoAlarmsPage>("Smoke/CO Alarms");
            await HostApp.Tap(alarms, "btnAddItem");
            // The dictionary popup's "Smoke" entry pushes the alarm page.
            await HostApp.Tap(Tappable(Top<Views.Popup.ActionSheetMenu.DictionaryMenuListPopupPage>(), "Smoke"));
            var alarm = Top<AlarmPage>();
            await HostApp.Tap(alarm, "btnSave");
            // Saving without a location shows requiredLocation.
            Assert.True(HostApp.WaitUntil(() => Shown(ResourceMessage.requiredLocation)));
            alarm.FindByName<Entry>("txtLocation").Text = "Landing";
            // The radio image has no tap of its own, so its parent view is tapped; this choice is
            // stored as "Mains".
            await HostApp.Tap(alarm.FindByName<Image>("radio2").Parent as View);
            await HostApp.Tap(alarm, "btnSave");
            var service = new AlarmsService();
            // The first alarm is stored under the section "Alarm 1", one row per question named by
            // TypeName.
            Assert.True(HostApp.WaitUntil(() => service.GetAlarmsByName(reportId, "Location", "Alarm 1")?.ItemName == "Landing"));
            Assert.Equal("Mains", service.GetAlarmsByName(reportId, "How is the alarm powered", "Alarm 1").ItemName);
            Assert.True(HostApp.WaitUntil(() => Count(alarms.FindByName<ListView>("flvAlarmData").ItemsSource) == 1));
            // An alarm page built for "Alarm 1" loads its saved answers, as the location check
            // shows.
            await alarms.Navigation.PushAsync(alarm = new AlarmPage(reportId, "Alarm 1"));
            Assert.Equal("Landing", alarm.FindByName<Entry>("txtLocation").Text);
            GalleryPhoto();
            // The gallery control has no name and is found by its Gallery_Tapped handler.
            await HostApp.Tap(ByHandler(alarm, "Gallery_Tapped"));
            Assert.True(HostApp.WaitUntil(() => service.GetPhotoByInvId(reportId, "Alarm 1", "Photos").Count == 1));
        }

        [Fact]
        public async Task AlarmAddedAfterTenStoredOnesGetsTheNextNumber()
        {
            OpenReport();
            var service = new AlarmsService();
            // Stores ten alarms, sections "Alarm 1" to "Alarm 10", each with one Location row.
            for (int i = 1; i <= 10; i++)
                service.SaveInvData(new invdata { InventoryID = reportId, item_id = i, RoomName = "Alarms", RoomLabel = "Alarms", SectionName = "Alarm " + i, TypeName = "Location", ItemName = "Room " + i });
            var alarms = await Menu<NewSmokeCoAlarmsPage>("Smoke/CO Alarms");
            await HostApp.Tap(alarms, "btnAddItem");
            await HostApp.Tap(Tappable(Top<Views.Popup.ActionSheetMenu.DictionaryMenuListPopupPage>(), "Smoke"));
            var alarm = Top<AlarmPage>();
            alarm.FindByName<Entry>("txtLocation").Text = "Landing";
            await HostApp.Tap(alarm, "btnSave");
            // With ten alarms stored, the new one goes to "Alarm 11" and "Alarm 10" keeps "Room
            // 10".
            Assert.True(HostApp.WaitUntil(() => service.GetAlarmsByName(reportId, "Location", "Alarm 11")?.ItemName == "Landing"));
            Assert.Equal("Room 10", service.GetAlarmsByName(reportId, "Location", "Alarm 10").ItemName);
        }

        [Fact]
        public async Task LegacyAlarmsPageShowsTheOldAnswersAndSavesOne()
        {
            OpenReport();
            var service = new AlarmsService();
            // A stored "Exists" = "Yes" under "Smoke Alarm" makes the menu open the older alarms
            // page.
            service.SaveInvData(new invdata { InventoryID = reportId, item_id = 1, RoomName = "Alarms", RoomLabel = "Alarms", SectionName = "Smoke Alarm", TypeName = "Exists", ItemName = "Yes" });
            var alarms = await Menu<SmokeCoAlarmsPage>("Smoke/CO Alarms");
            // The image source prints as "File: " plus the file name, so the prefix is stripped
            // before comparing.
            Assert.Equal("icon_Radio_Check.png", alarms.FindByName<Image>("img1Radio1").Source.ToString().Replace("File: ", ""));
            await HostApp.Tap(alarms, "radio3No");
            await HostApp.Tap(alarms, "radio3No");
            await HostApp.Tap(alarms, "btnSave");
            // After two taps on radio3No and Save, the stored PowerType of Smoke Alarm is "Mains".
            Assert.True(HostApp.WaitUntil(() => service.GetInvDataByInvId(reportId, "Smoke Alarm", "PowerType")?.ItemName == "Mains"));
        }

        [Fact]
        public async Task CertificatesSaveAnswersAndDatesAndShowThemAgain()
        {
            OpenReport();
            var certificates = await Menu<CertificatePage>("Certificates");
            // The Yes image is tapped through its parent view, which carries the tap.
            await HostApp.Tap(certificates.FindByName<Image>("imgGasCertYes").Parent as View);
            certificates.FindByName<ExtDatePicker>("dtGasExpiryDate").NullableDate = new DateTime(2030, 5, 1);
            await HostApp.Tap(certificates, "stkSave");
            Assert.True(HostApp.WaitUntil(() => new ReportService().GetAdditionalQuesByInventoryId(reportId)?.GasCertChecked == "Yes"));
            // Only the date part is compared, so a time stored with the expiry date does not
            // matter.
            Assert.Equal(new DateTime(2030, 5, 1), new ReportService().GetAdditionalQuesByInventoryId(reportId).GasCertExpiryDate.Value.Date);
            var again = await Menu<CertificatePage>("Certificates");
            // Reopening shows the saved Yes as the checked radio image.
            Assert.Equal("icon_Radio_Check.png", again.FindByName<Image>("imgGasCertYes").Source.ToString().Replace("File: ", ""));
        }

        [Fact]
        public async Task ScheduleOfConditionAddsALineAndRefusesAnEmptyItem()
        {
            OpenReport();
            var soc = await Menu<SOCPage>("Schedule of Condition");
            await HostApp.Tap(soc, "btnAdd");
            var popup = Top<Views.Popup.SOCItems.AddSOCItemPopupPage>();
            // Saving with no item shows requireditemName.
            await HostApp.Tap(popup, "btnSave");
            Assert.True(HostApp.WaitUntil(() => Shown(ResourceMessage.requireditemName)));
            await HostApp.Tap(popup, "btnItems");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.FindByName<ListView>("flvMenu") != null));
            var seeded = HostApp.CurrentPage.FindByName<ListView>("flvMenu");
            // The item list is a list of strings, so the row of "Walls" is found by its index and
            // tapped.
            seeded.NotifyRowTapped(((System.Collections.Generic.IList<string>)seeded.ItemsSource).IndexOf("Walls"), null);
            // The chosen item fills the popup's item box.
            Assert.True(HostApp.WaitUntil(() => popup.FindByName<Entry>("txtItem").Text == "Walls"));
            popup.FindByName<Editor>("txtComments").Text = "Scuffed";
            await HostApp.Tap(popup, "btnSave");
            Assert.True(HostApp.WaitUntil(() => Count(soc.FindByName<ListView>("flvSocData").ItemsSource) == 1));
            Assert.Equal("Scuffed", new SOCItemService().GetAllSocData(reportId).Single().SOCcomment);
        }

        [Fact]
        public async Task FitnessChecklistAddsAQuestionRefusesAnEmptyOneAndDeletesByLongPress()
        {
            OpenReport();
            // Makes sure the template holds a Fitness for Human Habitation question, adding one
            // with a Comments field when none exists.
            TemplateQuestion("Fitness for Human Habitation", 0);
            App.dbConnTemplate.Insert(new InspectionItem { ReportID = 0, ItemID = 1, FieldName = "Risk", FieldType = 1, FieldAnswer = "" }); // a second field of question 1
            string question = new TemplateDbService().GetInspHeaderByCateName("Fitness for Human Habitation").Single(h => h.ItemID == 1).ItemName;
            var fhh = await Menu<FhhPage>("Fitness for Human Habitation");
            var seeded = fhh.FindByName<ListView>("flvFhhData");
            Assert.True(HostApp.WaitUntil(() => Count(seeded.ItemsSource) > 0));
            // Opening the page copies each template question into the report under its own ItemID,
            // which is looked up by the question's text.
            int copy = seeded.ItemsSource.Cast<InspectionItemHeader>().Single(h => h.ItemName == question).ItemID.Value;
            // The copy holds every field of the template question, in order: Comments, then Risk.
            Assert.Equal(new[] { "Comments", "Risk" }, new SectionItemService().GetAllInspItemsByInvId(reportId, copy).Select(i => i.FieldName));
            // The add control has no name and is found by its btnAdd_Tapped handler.
            await HostApp.Tap(ByHandler(fhh, "btnAdd_Tapped"));
            var add = Top<Views.Popup.Fitness.AddFitnessHabitationPopupPage>();
            await HostApp.Tap(add, "btnSave");
            // Saving an empty question shows requiredQuestion.
            Assert.True(HostApp.WaitUntil(() => Shown(ResourceMessage.requiredQuestion)));
            add.FindByName<Editor>("txtItem").Text = "Is there damp?";
            await HostApp.Tap(add, "btnSave");
            var list = fhh.FindByName<ListView>("flvFhhData");
            Assert.True(HostApp.WaitUntil(() => list.ItemsSource.Cast<InspectionItemHeader>().Any(h => h.ItemName == "Is there damp?")));
            // The queued answers are taken in order: "Delete" for the long-press menu, then "YES"
            // for the confirmation.
            HostApp.Answers.Enqueue("Delete");
            HostApp.Answers.Enqueue("YES");
            // HandleLongPress is called directly on the row's ExtGrid, as the phone's renderer
            // would call it.
            Pressed(list, list.ItemsSource.Cast<InspectionItemHeader>().ToList().FindIndex(h => h.ItemName == "Is there damp?")).HandleLongPress(null, EventArgs.Empty);
            Assert.True(HostApp.WaitUntil(() => !new SectionItemService().GetInspItemHeader(reportId, "Fitness for Human Habitation").Any(h => h.ItemName == "Is there damp?")));
        }

        [Fact]
        public async Task FitnessChecklistWithoutTemplateQuestionsShowsNoRecords()
        {
            OpenReport();
            // With every template question of the category removed, the page has nothing to copy.
            App.dbConnTemplate.Execute("delete from InspectionItemHeader where InspectionCategoryName=?", "Fitness for Human Habitation");
            var fhh = await Menu<FhhPage>("Fitness for Human Habitation");
            Assert.True(HostApp.WaitUntil(() => fhh.FindByName<StackLayout>("slNoRecords").IsVisible));
        }

        /// <summary>The grid of a list row that takes the presses (the phone's renderer calls its handlers).</summary>
        static ExtGrid Pressed(ListView list, int row) => Descendants(((ViewCell)list.TemplatedItems[row]).View).OfType<ExtGrid>().Single();

        [Fact]
        public async Task HhsrsChecklistIsSeededFromTheTemplateShowsASavedAnswerAndEditsTheQuestionByLongPress()
        {
            OpenReport();
            // Makes sure the template holds an HHSRS question, its field tied to template report
            // 8.
            TemplateQuestion("HHSRS", 8);
            App.dbConnTemplate.Insert(new InspectionItem { ReportID = 8, ItemID = 1, FieldName = "Risk", FieldType = 1, FieldAnswer = "" }); // a second field of question 1
            string question = new TemplateDbService().GetInspHeaderByCateName("HHSRS").Single(h => h.ItemID == 1).ItemName;
            var hhsrs = await Menu<HHSRSChecklistPage>("HHSRS Checklist");
            var list = hhsrs.FindByName<ListView>("flvHHSRSData");
            Assert.True(HostApp.WaitUntil(() => Count(list.ItemsSource) > 0));
            // The report's copy of the template question is found by its text.
            int copy = list.ItemsSource.Cast<InspectionItemHeader>().Single(h => h.ItemName == question).ItemID.Value;
            Assert.Equal(new[] { "Comments", "Risk" }, new SectionItemService().GetAllInspItemsByInvId(reportId, copy).Select(i => i.FieldName));
            var header = list.ItemsSource.Cast<InspectionItemHeader>().First();
            // Tapping the first row opens its answer popup.
            list.NotifyRowTapped(0, null);
            var edit = Top<Views.Popup.Fitness.EditFitnessHabitationPopupPage>();
            edit.FindByName<Editor>("txtAnswer").Text = "Satisfactory";
            await HostApp.Tap(edit, "btnSave");
            // The answer is stored on the report's copy of that question.
            Assert.True(HostApp.WaitUntil(() => new SectionItemService().GetInspItemsByItemId(reportId, header.ItemID.Value)?.FieldAnswer == "Satisfactory"));
            // The saved answer becomes a visible label inside the row's long-press grid.
            Assert.True(HostApp.WaitUntil(() => Descendants(Pressed(list, 0)).OfType<Label>().Any(l => l.Text == "Satisfactory" && l.IsVisible)));
            // "Edit Question" answers the long-press menu and opens the question popup.
            HostApp.Answers.Enqueue("Edit Question");
            Pressed(list, 0).HandleLongPress(null, EventArgs.Empty);
            // Top fails the test unless the question popup comes on top.
            Top<Views.Popup.Fitness.AddFitnessHabitationPopupPage>();
        }

        [Fact]
        public async Task PortableApplianceListShowsTheItemsFlaggedOnTheItemPageByRoom()
        {
            OpenReport("Lounge");
            var rooms = report.FindByName<ListView>("flvRooms");
            Assert.True(HostApp.WaitUntil(() => Count(rooms.ItemsSource) == 1));
            // Tapping the room row opens the room's list popup, from which Add Items is chosen.
            rooms.NotifyRowTapped(0, null);
            await Choose("Add Items");
            var item = Top<AddItemPage>();
            // The section and type pickers are set to "Fixtures" and "room" before the name is
            // entered.
            item.FindByName<Picker>("drpSection").SelectedItem = "Fixtures";
            item.FindByName<Picker>("drpType").SelectedItem = "room";
            item.FindByName<Editor>("txtItemName").Text = "Table lamp";
            // Ticking this box flags the item as a portable appliance, which puts it on the list
            // below.
            item.FindByName<CheckBox>("chkPortableAppliance").IsChecked = true;
            await HostApp.Tap(item, "btnSave");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage == report));
            var list = await Menu<Views.NewReport.MenuOptions.PortableAppliance.PortableAppliancePage>("Portable Appliance List");
            // The list groups items by room, so both the room name and the item name appear as
            // labels.
            Assert.True(HostApp.WaitUntil(() => Descendants(list).OfType<Label>().Any(l => l.Text == "Lounge")));
            Assert.Contains(Descendants(list).OfType<Label>(), l => l.Text == "Table lamp");
        }
    }
}
