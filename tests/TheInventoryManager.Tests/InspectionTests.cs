/*
 * Exercises the inspection screens end to end inside the Host, driving them the way a user would.
 * Each test starts the app, seeds an Inspection report through the app's services and shows its
 * report screen. It then taps views, sets pickers and activates toolbar items, and checks the
 * stored answers, photos and drafts through the services rather than only on screen.
 * OpenInspection sets reportId, which Row, Answers and the assertions read, so it must run first
 * in every test. HostApp.WaitUntil polls for each asynchronous change, and Top waits for a page of
 * the expected type before it is used.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Host;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.NewReport;
using TheInventoryManager.Views.NewReport.MenuOptions;
using TheInventoryManager.Views.NewReport.MenuOptions.FixFloPages;
using TheInventoryManager.Views.NewReport.OpenTemplate;
using Xamarin.Forms;
using Xunit;

namespace TheInventoryManager.Tests
{
    /// <summary>Inspection sections and items, the inspection review and FixFlo issue drafts, from the Host's start.</summary>
    public class InspectionTests
    {
        /// <summary>
        /// Set by OpenInspection and read by every helper that queries this report; until then it
        /// is 0.
        /// </summary>
        int reportId;
        /// <summary>
        /// Each use builds a new SectionItemService, so nothing is cached in the test between reads
        /// and each check sees what is stored at that moment.
        /// </summary>
        SectionItemService items => new SectionItemService();

        /// <summary>Starts the app, makes an Inspection report (section Exterior: Roof, Walls; each with a
        /// comments box, a yes/no choice and a check box) through the app's services and opens its report screen.</summary>
        InventoryReportPage OpenInspection()
        {
            // The Host is started before any service call or page below, since those run inside
            // the started app.
            HostApp.Start(ShellTests.NewDataDir());
            // InsertAddress returns the new report's id, which every header and item below carries
            // as ReportID.
            reportId = new ReportService().InsertAddress(new address { InventoryID = 9, Addr1 = "2 Low Road", JobType = "Inspection" });
            // The ItemID doubles as ItemPosition, so Roof (1) is listed before Walls (2).
            foreach (var (id, name) in new[] { (1, "Roof"), (2, "Walls") })
            {
                // FieldCount 3 matches the three InspectionItem rows saved next; both items share
                // category 1, "Exterior", at section position 1.
                items.SaveInspItemHeader(new InspectionItemHeader { ReportID = reportId, ItemID = id, InspectionCategoryID = 1, InspectionCategoryName = "Exterior", InspectionSectionPosition = 1, ItemName = name, ItemPosition = id, FieldCount = 3, TemplateTypeNumber = 2 });
                // FieldType 1, 2 and 3 give the comments box, the yes/no choice and the check box;
                // every answer starts empty, so Answers reads "Comments=" until something is
                // saved.
                items.SaveInspItem(new InspectionItem { ReportID = reportId, ItemID = id, FieldName = "Comments", FieldType = 1, FieldAnswer = "" });
                items.SaveInspItem(new InspectionItem { ReportID = reportId, ItemID = id, FieldName = "Yes/No", FieldType = 2, FieldAnswer = "" });
                items.SaveInspItem(new InspectionItem { ReportID = reportId, ItemID = id, FieldName = "Gutters", FieldType = 3, FieldAnswer = "" });
            }
            // The page is built for reportId, so it loads the headers and items seeded above.
            var page = new InventoryReportPage(reportId, "Template", 1001, "Layout1", false);
            // Making the report the master page's detail puts it on top, so later pushes land on
            // its navigation stack.
            Common.MasterPage.Detail = new NavigationPage(page);
            // The section label is filled once the page has loaded its headers; waiting for it
            // keeps tests from touching rows before the list exists.
            Assert.True(HostApp.WaitUntil(() => page.FindByName<Label>("lblCategoryName").Text == "Exterior"));
            return page;
        }

        /// <summary>
        /// Polls until the current page is a T; on timeout the failure message names the page
        /// actually shown.
        /// </summary>
        static T Top<T>() where T : Page
        {
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is T), "shown: " + HostApp.CurrentPage);
            return (T)HostApp.CurrentPage;
        }

        /// <summary>
        /// Picks a row of the list popup on top by the option's index in its ItemsSource, so the
        /// option must be one of the listed strings.
        /// </summary>
        static Task Choose(string option)
        {
            var list = Top<Rg.Plugins.Popup.Pages.PopupPage>().FindByName<ListView>("flvMenu");
            int row = list.ItemsSource.Cast<object>().ToList().IndexOf(option);
            var cell = ((ViewCell)list.TemplatedItems[row]).View;
            // Some menus put a tap gesture on the cell's view and others react to the ListView's
            // row tap; the gesture is used when present, otherwise the row tap is raised directly.
            if (cell.GestureRecognizers.Count > 0) return HostApp.Tap(cell);
            list.NotifyRowTapped(row, null);
            return Task.CompletedTask;
        }

        /// <summary>The answer row of a field (the page builds one per InspectionItem).</summary>
        StackLayout Row(EditItemTemplatePage page, int itemId, string field) =>
            page.FindByName<StackLayout>("slContaints").Children.OfType<Grid>().First().Children.OfType<StackLayout>()
                .First(r => r.ClassId == "stk" + items.GetAllInspItemsByInvId(reportId, itemId).First(i => i.FieldName == field).InspectionItemID);

        /// <summary>An element of a page built in code (no XAML name scope).</summary>
        static T Field<T>(Page page, string name) => (T)page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

        /// <summary>
        /// Walks the logical tree depth first, parent before children, starting with e itself; it
        /// reaches views built without x:Name.
        /// </summary>
        static IEnumerable<Element> Descendants(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Descendants));

        /// <summary>The report screen's row of an item: 0 its answered box, 1 its name (a tap opens it), 2 its "..." menu.</summary>
        View ItemRow(InventoryReportPage report, int itemId, int part)
        {
            // Waits for the item's header to appear in the list, since the page fills it
            // asynchronously.
            var list = report.FindByName<ListView>("flvHeaderItems");
            Assert.True(HostApp.WaitUntil(() => list.ItemsSource.Cast<InspectionItemHeader>().Any(h => h.ItemID == itemId)));
            // The row index follows the ItemsSource order; for example ItemRow(report, 2, 2) finds
            // Walls at index 1 and returns its "..." menu.
            int row = list.ItemsSource.Cast<InspectionItemHeader>().ToList().FindIndex(h => h.ItemID == itemId);
            return ((Grid)((ViewCell)list.TemplatedItems[row]).View).Children[part];
        }

        /// <summary>
        /// Part 1 is the item's name; tapping it pushes the item's edit page, which Top then waits
        /// for.
        /// </summary>
        async Task<EditItemTemplatePage> OpenItem(InventoryReportPage report, int itemId)
        {
            await HostApp.Tap(ItemRow(report, itemId, 1));
            return Top<EditItemTemplatePage>();
        }

        /// <summary>
        /// Renders each stored field as "FieldName=FieldAnswer" in the service's order, e.g.
        /// "Comments=Moss on tiles" once Roof is saved.
        /// </summary>
        List<string> Answers(int itemId) => items.GetAllInspItemsByInvId(reportId, itemId).Select(i => i.FieldName + "=" + i.FieldAnswer).ToList();

        [Fact]
        public async Task ItemAnswersFromTextChoiceCheckAndNotesDictionaryAreSaved()
        {
            var report = OpenInspection();
            // The note is stored before the item opens, so the notes list popup can offer "Moss on
            // tiles".
            new DictionaryService().SaveInspNoteDisc(new InspectionNotesDictionary { InspectionCategoryID = 0, InspectionNote = "Moss on tiles" });
            var page = await OpenItem(report, 1);

            var comments = Row(page, 1, "Comments");
            // The notes button has no name; it is the image in the comments row's first stack
            // whose source mentions icon_NotesList.
            await HostApp.Tap(((StackLayout)comments.Children[0]).Children.OfType<Image>().First(i => i.Source.ToString().Contains("icon_NotesList")));
            await Choose("Moss on tiles");
            ((StackLayout)Row(page, 1, "Yes/No").Children[1]).Children.OfType<ExtRoundPicker>().First().SelectedItem = "Yes";
            // Tapping the whole Gutters row ticks its check box, which is stored as "true".
            await HostApp.Tap(Row(page, 1, "Gutters"));
            await HostApp.Tap(page, "btnSave1");

            // The edit page leaving the top marks Save as done, so the answers are read only
            // afterwards.
            Assert.True(HostApp.WaitUntil(() => !(HostApp.CurrentPage is EditItemTemplatePage)));
            Assert.Equal(new[] { "Comments=Moss on tiles", "Yes/No=Yes", "Gutters=true" }, Answers(1));
            // Roof's answered box turns on after the save, while Walls, with no answers, stays
            // unticked.
            Assert.True(HostApp.WaitUntil(() => ((CheckBox)ItemRow(report, 1, 0)).IsChecked));
            Assert.False(((CheckBox)ItemRow(report, 2, 0)).IsChecked);
        }

        [Fact]
        public async Task ItemRowMenuRenamesAndDeletesTheItem()
        {
            var report = OpenInspection();
            // Part 2 of the Walls row is its "..." menu, which opens the list popup with Rename
            // and Delete.
            await HostApp.Tap(ItemRow(report, 2, 2));
            await Choose("Rename");
            var rename = Top<Rg.Plugins.Popup.Pages.PopupPage>();
            rename.FindByName<Entry>("txtItemName").Text = "Front walls";
            await HostApp.Tap(rename, "btnOk");
            // The new name is looked for anywhere under the name cell, since its label sits inside
            // nested layouts.
            Assert.True(HostApp.WaitUntil(() => Descendants(ItemRow(report, 2, 1)).OfType<Label>().Any(l => l.Text == "Front walls")));

            await HostApp.Tap(ItemRow(report, 2, 2));
            await Choose("Delete");
            await HostApp.Tap(Top<Rg.Plugins.Popup.Pages.PopupPage>(), "btnYes");
            Assert.True(HostApp.WaitUntil(() => items.GetItemHeaderByItemId(reportId, 2) == null));
            // Deleting the item removes its header and all its field rows.
            Assert.Empty(Answers(2));
        }

        [Fact]
        public async Task GalleryPhotosReachTheItemAndAreTickedOnItsPhotosPage()
        {
            var report = OpenInspection();
            var page = await OpenItem(report, 1);
            var choice = ((StackLayout)Row(page, 1, "Yes/No").Children[1]).Children.OfType<ExtRoundPicker>().First();
            await HostApp.Tap(Row(page, 1, "Gutters")); // each way to a photo first stores the answers, the check box and the choice as Save does
            choice.SelectedItem = "Yes";
            // The camera button pushes EditItemTemplateCamera; the answers are checked while it is
            // still on top, showing they were stored on the way.
            await HostApp.Tap(page, "btnCamera");
            Assert.True(HostApp.WaitUntil(() => Answers(1).Contains("Gutters=true")), string.Join(",", Answers(1)));
            Assert.Contains("Yes/No=Yes", Answers(1));
            // Popping the camera returns to the same edit page, so choice still refers to a live
            // picker.
            await Top<Views.Camera.EditItemTemplateCamera>().Navigation.PopAsync();
            // Switching to "No" makes the gallery path's save distinguishable from the camera
            // path's.
            choice.SelectedItem = "No";
            // Queues a gallery photo for the next pick triggered by btnCameraGallary.
            MenuOptionsTests.GalleryPhoto();
            await HostApp.Tap(page, "btnCameraGallary");
            Assert.True(HostApp.WaitUntil(() => items.GetAllItemPhotoByItemId(reportId, 1).Count == 1));
            Assert.Contains("Gutters=true", Answers(1));
            Assert.Contains("Yes/No=No", Answers(1));

            choice.SelectedItem = "N/A";
            await HostApp.Tap(Descendants(page).OfType<Button>().First(b => b.Text == "Photos")); // the item has a check box
            var photos = Top<EditItemTemplatePhotoPage>();
            Assert.Contains("Gutters=true", Answers(1));
            Assert.Contains("Yes/No=N/A", Answers(1));
            var list = photos.FindByName<DLToolkit.Forms.Controls.FlowListView>("flvItemPhotos");
            Assert.True(HostApp.WaitUntil(() => list.FlowItemsSource?.Count == 1));
            // Tapping the tile's image stack selects the photo, and the count label then reads
            // "Delete (1)".
            await HostApp.Tap(Descendants(((ViewCell)list.TemplatedItems[0]).View).OfType<StackLayout>().First(s => s.GestureRecognizers.Count > 0 && s.Children.FirstOrDefault() is Image));
            Assert.Equal("Delete (1)", photos.FindByName<Label>("lblPhotoCount").Text);

            MenuOptionsTests.GalleryPhoto(); // and from the Photos page itself
            // The toolbar item asks where the photo comes from; the queued "Gallery" is its
            // answer, so the queued file becomes the item's second photo.
            HostApp.Answers.Enqueue("Gallery");
            ((IMenuItemController)photos.FindByName<ToolbarItem>("btnGetPoto")).Activate();
            Assert.True(HostApp.WaitUntil(() => items.GetAllItemPhotoByItemId(reportId, 1).Count == 2));
        }

        [Fact]
        public async Task ItemPhotoPopupDeletesThePhotoSwipedTo()
        {
            var report = OpenInspection();
            // The two photos hold one byte each, 1 and 2, so the survivor shows which one was
            // deleted.
            items.InsertInspItemPhoto(new invphoto { InventoryID = reportId, item_id = 1, itemPhoto = new byte[] { 1 } });
            items.InsertInspItemPhoto(new invphoto { InventoryID = reportId, item_id = 1, itemPhoto = new byte[] { 2 } });
            var page = await OpenItem(report, 1);
            var list = page.FindByName<DLToolkit.Forms.Controls.FlowListView>("flvItemPhotos");
            Assert.True(HostApp.WaitUntil(() => list.FlowItemsSource?.Count == 2));
            // A tile is built from the list's column template and bound to the first photo, and
            // then tapped to open the photo popup.
            var tile = (View)list.FlowColumnTemplate.CreateContent();
            tile.BindingContext = list.FlowItemsSource[0];
            await HostApp.Tap(tile);
            var carousel = Top<Views.Popup.NewTemplate.AddItemPhotoPopupPage>().FindByName<CarouselView.FormsPlugin.Abstractions.CarouselViewControl>("CvItemPhotos");
            carousel.Position = 1; // swiped to the second photo
            // "Yes" is the queued answer to the delete confirmation.
            HostApp.Answers.Enqueue("Yes");
            // The delete image comes from a fresh template instance; the assertion below shows the
            // deletion follows carousel.Position: at position 1 the photo holding 2 goes and the
            // photo holding 1 stays.
            await HostApp.Tap(((View)carousel.ItemTemplate.CreateContent()).FindByName<Image>("btnDelete"));
            Assert.True(HostApp.WaitUntil(() => items.GetAllItemPhotoByItemId(reportId, 1).Count == 1));
            Assert.Equal(new byte[] { 1 }, items.GetAllItemPhotoByItemId(reportId, 1).Single().itemPhoto);
        }

        [Fact]
        public async Task ItemIsAddedWithTheSectionsFieldsAndDeletedWithItsPhotos()
        {
            var report = OpenInspection();
            await HostApp.Tap(report, "grdAddItems");
            var popup = Top<Rg.Plugins.Popup.Pages.PopupPage>();
            // Pressing OK with an empty name shows requireditemName instead of adding an item.
            await HostApp.Tap(popup, "btnOk");
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(ResourceMessage.requireditemName)));
            popup.FindByName<Entry>("txtItemName").Text = "Chimney";
            await HostApp.Tap(popup, "btnOk");
            Assert.True(HostApp.WaitUntil(() => items.isExistItemName(reportId, "Chimney", "Exterior")));
            // The new item is expected as ItemID 3 after Roof and Walls, with empty copies of the
            // section's three fields.
            Assert.Equal(new[] { "Comments=", "Yes/No=", "Gutters=" }, Answers(3));

            // A photo is attached before deleting, so the last assertion checks photos are removed
            // with the item.
            items.InsertInspItemPhoto(new invphoto { InventoryID = reportId, item_id = 3, itemPhoto = new byte[] { 1 } });
            var page = await OpenItem(report, 3);
            await HostApp.Tap(page, "btnDelete1");
            await HostApp.Tap(Top<Rg.Plugins.Popup.Pages.PopupPage>(), "btnYes");
            Assert.True(HostApp.WaitUntil(() => items.GetItemHeaderByItemId(reportId, 3) == null));
            Assert.Empty(Answers(3));
            Assert.Empty(items.GetAllItemPhotoByItemId(reportId, 3));
        }

        [Fact]
        public async Task ReviewShowsTheSavedAnswersReadOnly()
        {
            var report = OpenInspection();
            // Writes "Cracked render" into Walls' first stored field, which is Comments as seeded.
            items.UpdateInspItems(reportId, 2, "Cracked render", 1, items.GetAllInspItemsByInvId(reportId, 2)[0].InspectionItemID);
            App.dbConn.Execute("delete from InspectionItem where ReportID=? and ItemID=2 and FieldName='Gutters'", reportId); // Walls lacks a field Roof has
            await HostApp.Tap(report, "grdReview");
            var review = Top<InspectionReviewPage>();
            // The review page is built in code, so its content stack is read from a private field.
            var view = Field<StackLayout>(review, "slInspView");
            Assert.True(HostApp.WaitUntil(() => Descendants(view).OfType<Label>().Any(l => l.Text == "Cracked render")));
            Assert.Contains(Descendants(view).OfType<Label>(), l => l.Text == "Walls");
            var labels = Descendants(view).OfType<Label>().ToList();
            // Comments appears once, as a column heading; the answer sits in the same grid column
            // even though Walls has no Gutters field.
            Assert.Equal(Grid.GetColumn(labels.Single(l => l.Text == "Comments")), Grid.GetColumn(labels.Single(l => l.Text == "Cracked render")));
        }

        [Theory]
        [InlineData("Template", 1, 1)] // the item table
        [InlineData("Template", 5, 2)] // the item table and the Recommendations/Risk table
        [InlineData("Inventory", 0, 2)]
        public async Task ReviewShowsTheItemTableOfACategoryWithNoAnswers(string type, int layout, int tables)
        {
            var report = OpenInspection();
            // Switches every header of the report to the given layout number before the review is
            // built.
            App.dbConn.Execute("update InspectionItemHeader set TemplateTypeNumber=? where ReportID=?", layout, reportId);
            App.dbConn.Execute("delete from InspectionItem where ReportID=?", reportId); // neither Roof nor Walls has a field
            // The review is pushed directly so each case can pass its own report type.
            await report.Navigation.PushAsync(new InspectionReviewPage(reportId, type, "Layout1"));
            var view = Field<StackLayout>(Top<InspectionReviewPage>(), "slInspView");
            Assert.True(HostApp.WaitUntil(() => Descendants(view).OfType<Label>().Any(l => l.Text == "Exterior")));
            // Tables are counted as grids holding an "Item Name" heading; e.g. Template with
            // layout 5 gives 2.
            Assert.Equal(tables, Descendants(view).OfType<Grid>().Count(g => g.Children.OfType<Label>().Any(l => l.Text == "Item Name")));
        }

        [Fact]
        public async Task IssueDraftWithAPhotoIsSavedListedAndDeletedAndNeedsATitle()
        {
            var report = OpenInspection();
            // The FixFlo setting is stored as "1" before the item page opens.
            new SettingsService().InsertSettings(new settings { sName = "FixFloEnabled", sValue = "1" });
            // This photo belongs to item 1 and later becomes the draft's ticked photo.
            items.InsertInspItemPhoto(new invphoto { InventoryID = reportId, item_id = 1, itemPhoto = new byte[] { 1 } });
            var page = await OpenItem(report, 1);
            await HostApp.Tap(page, "btnCreateIssueDraft");
            var draft = Top<AddIssueDraftPage>();
            var save = Field<View>(draft, "btnSave");

            // A title of a single space is refused like an empty one, so requiredIssueTitle is
            // shown.
            Field<Editor>(draft, "txtIssueTitle").Text = " ";
            Field<Editor>(draft, "txtIssueNote").Text = "Slipped tiles over the porch";
            await HostApp.Tap(save);
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(ResourceMessage.requiredIssueTitle)));
            Field<Editor>(draft, "txtIssueTitle").Text = "Roof leak";
            await HostApp.Tap((View)Field<CheckBox>(draft, "imgCheckAll").Parent); // "include photos"
            MenuOptionsTests.GalleryPhoto();
            await HostApp.Tap(Field<View>(draft, "btnCameraGallary")); // saves the draft, then the pick is its own shot
            var drafts = new IssueDraftService();
            Assert.True(HostApp.WaitUntil(() => drafts.GetAllIssuesByInventoryId(reportId).Count == 1));
            var saved = drafts.GetAllIssuesByInventoryId(reportId)[0];
            // Two media rows are expected: the item photo included through "include photos" and
            // the draft's own gallery shot.
            Assert.True(HostApp.WaitUntil(() => drafts.GetAllIssuesDraftMediaByDraftId(reportId, saved.Id).Count == 2));
            // The second Save works on the same stored draft, as the single row read below shows.
            await HostApp.Tap(save);
            Assert.True(HostApp.WaitUntil(() => !(HostApp.CurrentPage is AddIssueDraftPage)));
            Assert.Equal("Roof leak", drafts.GetAllIssuesByInventoryId(reportId)[0].IssueTitle);
            Assert.Equal(2, drafts.GetAllIssuesDraftMediaByDraftId(reportId, saved.Id).Count); // the ticked photo and the draft's own shot
            Assert.Contains(drafts.GetAllIssuesDraftMediaByDraftId(reportId, saved.Id), m => m.EncodedByte?.Length > 0); // the shot holds its photo

            var list = new IssueDraftListPage(reportId);
            await report.Navigation.PushAsync(list);
            var rows = list.FindByName<ListView>("lvDraftIssues");
            Assert.True(HostApp.WaitUntil(() => rows.ItemsSource?.Cast<IssueDraft>().Single().IssueTitle == "Roof leak"));
            // Tapping the draft row opens the list popup with its Delete option.
            rows.NotifyRowTapped(0, null);
            await Choose("Delete");
            await HostApp.Tap(Top<Rg.Plugins.Popup.Pages.PopupPage>(), "btnYes");
            Assert.True(HostApp.WaitUntil(() => drafts.GetAllIssuesByInventoryId(reportId).Count == 0));
            // Deleting the draft also removes its media rows.
            Assert.Empty(drafts.GetAllIssuesDraftMediaByDraftId(reportId, saved.Id));
        }
    }
}
