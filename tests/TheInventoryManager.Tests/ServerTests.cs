/*
 * Runs the real log-in flow end to end. Each test gets a fresh temporary folder holding a one-user
 * users.json, an in-process server over that folder, and a freshly started app whose HTTP base
 * address points at that server. LogIn fills in and taps the login form. The tests then wait for
 * the resulting page and check the stored settings or the messages the app showed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using TheInventoryManager.Host;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using Xamarin.Forms;
using Xunit;

namespace TheInventoryManager.Tests
{
    /// <summary>Log in through LoginPage against stubs/Server, started in-process with a users file.</summary>
    public class ServerTests : IAsyncLifetime
    {
        /// <summary>
        /// A new GUID per test instance keeps each test's server store and app data apart.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        WebApplication server;

        public async Task InitializeAsync()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "users.json"),
                "[{\"UserName\":\"clerk@example.com\",\"Password\":\"s3cret\",\"FirstName\":\"Ann\",\"SurName\":\"Clerk\",\"AccountNumber\":1001}]");
            // Port 0 lets the OS pick a free port, and the real address is read back from
            // server.Urls once StartAsync has run.
            server = TheInventoryManager.Server.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--Store", dir, "--Logging:LogLevel:Default=Warning" });
            await server.StartAsync();
        }

        public async Task DisposeAsync() => await server.DisposeAsync();

        async Task<Page> LogIn(string user, string password)
        {
            // The app's data goes in a subfolder of the same temporary folder, so one directory
            // holds both the server and app data.
            HostApp.Start(Path.Combine(dir, "app"));
            Utility.HttpClientFactory.BaseAddress = server.Urls.First() + "/"; // after Start: its first run sets it from TIM_SERVER
            Page login = HostApp.CurrentPage;
            login.FindByName<Entry>("txtUsername").Text = user;
            login.FindByName<Entry>("txtPassword").Text = password;
            await HostApp.Tap(login, "btnLogin");
            return login;
        }

        [Fact]
        public async Task LogInShowsDashboardAndStoresToken()
        {
            await LogIn("clerk@example.com", "s3cret");
            // The switch to the dashboard happens after the tap returns, so it is polled.
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.GetType().Name == "DashboardPage"));
            Assert.False(string.IsNullOrEmpty(Utility.Common.Token));
            Assert.Equal(Utility.Common.Token, new SettingsService().GetSettingByName("Token").sValue);
            Assert.Equal(1001, Utility.Common.AccountNumber);
            Assert.Null(new SettingsService().GetSettingByName("Password")); // "remember me" was left unticked
        }

        [Theory]
        [InlineData("clerk@example.com", "wrong", nameof(ResourceMessage.CredeNotFound))]
        [InlineData("", "s3cret", nameof(ResourceMessage.requiredUsername))]
        public async Task RefusedLogInStaysOnLoginPage(string user, string password, string message)
        {
            // nameof keeps the InlineData keys checked at compile time, and the field is read by
            // reflection with a null target, as a static field.
            string text = (string)typeof(ResourceMessage).GetField(message).GetValue(null);
            Page login = await LogIn(user, password);
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(text)));
            // This checks for the same reference, not only the same type, so no new page was
            // pushed.
            Assert.Same(login, HostApp.CurrentPage);
        }
    }
}
