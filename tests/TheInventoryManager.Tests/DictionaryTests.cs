using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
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
    /// <summary>A clerk logged in through LoginPage against stubs/Server (started here, store in Dir).</summary>
    sealed class Clerk : IAsyncDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        WebApplication server;

        public static async Task<Clerk> LogIn(Action<string> fillStore = null)
        {
            var clerk = new Clerk();
            Directory.CreateDirectory(clerk.Dir);
            File.WriteAllText(Path.Combine(clerk.Dir, "users.json"), "[{\"UserName\":\"clerk@example.com\",\"Password\":\"s3cret\",\"AccountNumber\":1001}]");
            fillStore?.Invoke(clerk.Dir);
            clerk.server = Server.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--Store", clerk.Dir, "--Logging:LogLevel:Default=Warning" });
            await clerk.server.StartAsync();
            Environment.SetEnvironmentVariable("TIM_SERVER", clerk.server.Urls.First() + "/");
            HostApp.Start(Path.Combine(clerk.Dir, "app"));
            HttpClientFactory.BaseAddress = clerk.server.Urls.First() + "/";
            Page login = HostApp.CurrentPage;
            login.FindByName<Entry>("txtUsername").Text = "clerk@example.com";
            login.FindByName<Entry>("txtPassword").Text = "s3cret";
            HostApp.Tap(login, "btnLogin");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.GetType().Name == "DashboardPage"));
            return clerk;
        }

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
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.FindByName<ListView>("flvMenu") != null));
            var menu = HostApp.CurrentPage.FindByName<ListView>("flvMenu");
            var cell = (ViewCell)menu.ItemTemplate.CreateContent();
            cell.BindingContext = option;
            HostApp.Tap(cell.View);
        }

        /// <summary>An element by its x:Name, or by its field where the page builds its UI in code.</summary>
        public static T Find<T>(Element page, string name) where T : class =>
            page.FindByName<T>(name) ?? page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(page) as T;

        public ValueTask DisposeAsync() => server.DisposeAsync();
    }

    public class DictionaryTests
    {
        static List<string> Names(ListView list) =>
            (list.ItemsSource as IEnumerable<Domain.Local.Dictionary> ?? new Domain.Local.Dictionary[0]).Select(d => d.DictionaryName).ToList();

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

        static void TapRow(ListView list, string name) => list.NotifyRowTapped(Names(list).IndexOf(name));

        /// <summary>Adds "Teal", renames it "Sea Green" and deletes it; each step reaches the table and the list.</summary>
        static void Keep(Page page, ListView list, Func<IEnumerable<string>> table)
        {
            HostApp.Tap(page, "btnAddDictionary");
            Save("Teal");
            Assert.Contains("Teal", table());
            Assert.Contains("Teal", Names(list));

            TapRow(list, "Teal");
            Clerk.Choose("Edit");
            Save("Sea Green");
            Assert.Contains("Sea Green", table());
            Assert.DoesNotContain("Teal", table());
            Assert.Contains("Sea Green", Names(list));

            TapRow(list, "Sea Green");
            Clerk.Choose("Delete");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage is DeleteConfirmationPopupPage));
            HostApp.Tap(HostApp.CurrentPage, "btnYes");
            Assert.True(HostApp.WaitUntil(() => !Names(list).Contains("Sea Green")));
            Assert.DoesNotContain("Sea Green", table());
        }

        [Fact]
        public async Task ClerkKeepsColoursAndRoomItems()
        {
            await using var clerk = await Clerk.LogIn();
            var page = Clerk.Open<Views.Dictionary.DictionaryPage>("slDictionary");
            var list = page.FindByName<ListView>("flvDictionarys");

            page.FindByName<Picker>("drpSelectCategory").SelectedItem = "Colours";
            Assert.Contains("Magnolia", Names(list));
            Keep(page, list, () => new DictionaryService().GetAllColours().Select(c => c.Colour));

            page.FindByName<Picker>("drpSelectCategory").SelectedItem = "Items";
            page.FindByName<Picker>("drpRooms").SelectedItem = "Lounge";
            page.FindByName<Picker>("drpSection").SelectedItem = "Fixtures";
            page.FindByName<Picker>("drpType").SelectedItem = "room";
            Assert.Equal(new[] { "Door", "Window" }, Names(list));
            Keep(page, list, () => new DictionaryService().GetAllItems("Lounge", "Fixtures", "room").Select(i => i.ItemName));
        }

        [Fact]
        public async Task EmptyNameIsRefused()
        {
            await using var clerk = await Clerk.LogIn();
            var page = Clerk.Open<Views.Dictionary.DictionaryPage>("slDictionary");
            page.FindByName<Picker>("drpSelectCategory").SelectedItem = "Conditions";
            HostApp.Tap(page, "btnAddDictionary");
            Enter("   ");
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(ResourceMessage.requireditemName)));
            Assert.IsType<AddDictionaryPopupPage>(HostApp.CurrentPage);
            Assert.Equal(5, new DictionaryService().GetAllConditions().Count);
        }
    }
}
