/*
 * UI tests drive the dictionary page as a user would, through HostApp: they open it from the side
 * menu, set its pickers, tap buttons and list rows, and fill the add popup. After each step they
 * check both the list on screen and what a new DictionaryService reads back. Ui holds the
 * page-level helpers, and DictionaryTests adds helpers for rows, pickers and the add popup. Each
 * test starts with ShellTests.StartLoggedIn, and every wait on HostApp.WaitUntil is asserted, so a
 * page that never shows up fails the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TheInventoryManager.Host;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.Confirmation;
using TheInventoryManager.Views.Popup.Dictionary;
using Xamarin.Forms;
using Xunit;

namespace TheInventoryManager.Tests
{
    /// <summary>What a clerk's finger does on the pages of the dictionary and search parts.</summary>
    static class Ui
    {
        /// <summary>Opens a side-menu entry and waits for its page.</summary>
        public static T Open<T>(string entry) where T : Page
        {
            HostApp.Tap(Common.MasterPage.Master, entry);
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is T));
            return (T)HostApp.CurrentPage;
        }

        /// <summary>Taps an option of the menu popup on top (SearchReportMenuPopupPage, RoomOptionMenuPopupPage).</summary>
        public static void Choose(string option)
        {
            // The option is tapped on a fresh cell that is built from the menu's item template and
            // bound to the option string, not on a rendered row, so the tap goes to whatever
            // handling the template itself wires up.
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.FindByName<ListView>("flvMenu") != null));
            var menu = HostApp.CurrentPage.FindByName<ListView>("flvMenu");
            var cell = (ViewCell)menu.ItemTemplate.CreateContent();
            cell.BindingContext = option;
            HostApp.Tap(cell.View);
        }

        /// <summary>An element by its x:Name, or by its field where the page builds its UI in code.</summary>
        public static T Find<T>(Element page, string name) where T : class =>
            page.FindByName<T>(name) ?? page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(page) as T;
    }

    public class DictionaryTests
    {
        /// <summary>
        /// A null ItemsSource, or one that does not hold dictionaries, gives an empty list, so
        /// waits on Names can keep polling without throwing.
        /// </summary>
        static List<string> Names(ListView list) =>
            (list.ItemsSource as IEnumerable<Domain.Local.Dictionary> ?? new Domain.Local.Dictionary[0]).Select(d => d.DictionaryName).ToList();

        /// <summary>
        /// Enter does not wait for the popup to close, so a test can check a save that is refused;
        /// Save below waits for the popup to go.
        /// </summary>
        static void Enter(string text)
        {
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is AddDictionaryPopupPage));
            var popup = HostApp.CurrentPage;
            popup.FindByName<Entry>("txtNotes").Text = text;
            HostApp.Tap(popup, "btnSave");
        }

        static void Save(string text)
        {
            Enter(text);
            Assert.True(HostApp.WaitUntil(() => !(HostApp.CurrentPage is AddDictionaryPopupPage)));
        }

        /// <summary>On screen: it and every element around it are visible.</summary>
        static bool Shown(Element element) => !(element is VisualElement view) || view.IsVisible && Shown(view.Parent);

        /// <summary>
        /// The row is found by its position in ItemsSource, so the first row with that name is the
        /// one tapped.
        /// </summary>
        static void TapRow(ListView list, string name) => list.NotifyRowTapped(Names(list).IndexOf(name), null);

        /// <summary>A row's option by tapping the row and choosing from the menu popup.</summary>
        static Action<string, string> ByTap(ListView list) => (name, option) => { TapRow(list, name); Ui.Choose(option); };

        /// <summary>A row's option from its long-press context actions.</summary>
        static void LongPress(ListView list, string name, string option)
        {
            // Single throws unless exactly one dictionary has the name, and exactly one context
            // action has the option's text.
            var cell = (ViewCell)list.ItemTemplate.CreateContent();
            cell.BindingContext = ((IEnumerable<Domain.Local.Dictionary>)list.ItemsSource).Single(d => d.DictionaryName == name);
            ((IMenuItemController)cell.ContextActions.Single(a => a.Text == option)).Activate();
        }

        /// <summary>Android's picker: its dialog focuses it, the choice (null: cancelled) is set, and dismissing it raises Unfocused.</summary>
        static void Pick(Page page, string name, string item)
        {
            var picker = (IVisualElementController)page.FindByName<Picker>(name);
            // Focus goes true before the choice and false after it, so handlers that run on
            // Unfocused already see the new SelectedItem; with a null item only the focus toggles,
            // as when the dialog is cancelled.
            picker.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            if (item != null) ((Picker)picker).SelectedItem = item;
            picker.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        /// <summary>Adds "Teal", renames it "Sea Green" and deletes it; each step reaches the table and the list.</summary>
        static void Keep(Page page, ListView list, Func<IEnumerable<string>> table, Action<string, string> choose)
        {
            // Each step is checked in two places: in the table read back through the given
            // function, and in the list on the page.
            HostApp.Tap(page, "btnAddDictionary");
            Save("Teal");
            Assert.Contains("Teal", table());
            Assert.Contains("Teal", Names(list));

            choose("Teal", "Edit");
            Save("Sea Green");
            Assert.Contains("Sea Green", table());
            Assert.DoesNotContain("Teal", table());
            Assert.Contains("Sea Green", Names(list));

            choose("Sea Green", "Delete");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is DeleteConfirmationPopupPage));
            HostApp.Tap(HostApp.CurrentPage, "btnYes");
            // The confirmation closes before the list refreshes, so the list is polled; the table
            // is checked only after the list has changed.
            Assert.True(HostApp.WaitUntil(() => !Names(list).Contains("Sea Green")));
            Assert.DoesNotContain("Sea Green", table());
        }

        [Fact]
        public void ClerkKeepsColoursAndRoomItems()
        {
            ShellTests.StartLoggedIn();
            var page = Ui.Open<Views.Dictionary.DictionaryPage>("slDictionary");
            var list = page.FindByName<ListView>("flvDictionarys");

            // A cancelled pick comes first. The real choices then narrow the list step by step:
            // category Items, room Lounge, section Fixtures, type room.
            Pick(page, "drpSelectCategory", null);
            Pick(page, "drpSelectCategory", "Items");
            Pick(page, "drpRooms", "Lounge");
            Pick(page, "drpSection", "Fixtures");
            // drpType must be visible, with every parent visible too, before it can be picked.
            Assert.True(Shown(page.FindByName<View>("drpType")));
            Pick(page, "drpType", "room");
            // Exactly these two items, in this order, are expected for Lounge, Fixtures and room.
            Assert.Equal(new[] { "Door", "Window" }, Names(list));
            Assert.True(Shown(list) && Shown(page.FindByName<View>("btnAddDictionary")));
            // Items are kept through long-press context actions and colours through the tap menu,
            // so both ways of reaching Edit and Delete are tested.
            Keep(page, list, () => new DictionaryService().GetAllItems("Lounge", "Fixtures", "room").Select(i => i.ItemName), (name, option) => LongPress(list, name, option));

            Pick(page, "drpSelectCategory", "Colours");
            Assert.Contains("Magnolia", Names(list));
            Keep(page, list, () => new DictionaryService().GetAllColours().Select(c => c.Colour), ByTap(list));
        }

        [Fact]
        public void EmptyNameIsRefused()
        {
            ShellTests.StartLoggedIn();
            var page = Ui.Open<Views.Dictionary.DictionaryPage>("slDictionary");
            // SelectedItem is set directly here, with none of the focus changes that Pick makes.
            page.FindByName<Picker>("drpSelectCategory").SelectedItem = "Conditions";
            HostApp.Tap(page, "btnAddDictionary");
            // A name made only of spaces is expected to be refused, like an empty one.
            Enter("   ");
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(ResourceMessage.requireditemName)));
            Assert.IsType<AddDictionaryPopupPage>(HostApp.CurrentPage);
            // The test expects five conditions, so the refused save must not have added a row.
            Assert.Equal(5, new DictionaryService().GetAllConditions().Count);
        }
    }
}
