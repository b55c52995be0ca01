/*
 * Drives the app shell through HostApp against fresh local data folders, with no server. It covers
 * the first start on an empty folder, opening the dashboard from stored credentials, logging out
 * through the master menu, and saving the login-details and preferences pages. Tests tap named
 * controls, then poll CurrentPage, stored settings or HostApp.Messages, since navigation and saves
 * may finish after the tap returns.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using TheInventoryManager.Host;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xunit;

namespace TheInventoryManager.Tests
{
    /// <summary>The start, the menu, log out, login details and preferences, through the Host's start.</summary>
    public class ShellTests
    {
        /// <summary>
        /// Each call gives a new folder name, so every start sees empty data unless the caller
        /// fills it.
        /// </summary>
        public static string NewDataDir() => Path.Combine(Path.GetTempPath(), "tim-" + Guid.NewGuid().ToString("N"));

        /// <summary>Starts the app with a user name and password stored, as after a log in.</summary>
        public static Page StartLoggedIn()
        {
            string dir = NewDataDir();
            // The first start creates the database and settings that the inserts below write into.
            HostApp.Start(dir);
            var settings = new SettingsService();
            settings.InsertSettings(new Domain.Local.settings { sName = "Username", sValue = "clerk@example.com" });
            settings.InsertSettings(new Domain.Local.settings { sName = "Password", sValue = "s3cret" });
            // The second start finds the stored user name and password and opens the dashboard
            // instead of the login page.
            HostApp.Start(dir);
            return HostApp.CurrentPage;
        }

        [Fact]
        public void StartOnEmptyDataFolderCreatesSchemaAndShowsLogin()
        {
            HostApp.Start(NewDataDir());
            Assert.Equal("LoginPage", HostApp.CurrentPage.GetType().Name);
            // A fresh start writes default settings, with CompressPhotos set to "1".
            Assert.Equal("1", new SettingsService().GetSettingByName("CompressPhotos").sValue);
            // Checks the schema by asking SQLite's catalogue for the address table.
            Assert.True(App.dbConnTemplate.ExecuteScalar<int>("select count(*) from sqlite_master where name = 'address'") == 1);
        }

        [Fact]
        public async Task StoredSessionOpensDashboardWhoseTilesOpenTheirPages()
        {
            Page dashboard = StartLoggedIn();
            Assert.Equal("DashboardPage", dashboard.GetType().Name);
            // Version may be written after the dashboard is shown, so it is polled until it reads
            // "3.0".
            Assert.True(HostApp.WaitUntil(() => new SettingsService().GetSettingByName("Version")?.sValue == "3.0"));
            await HostApp.Tap(dashboard, "grdSetting");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.GetType().Name == "PreferencesPage"));
        }

        [Fact]
        public async Task LogOutFromMenuForgetsTheSessionAndShowsLogin()
        {
            StartLoggedIn();
            // A token is stored first so the test can show that logging out deletes it.
            new SettingsService().InsertSettings(new Domain.Local.settings { sName = "Token", sValue = "t" });
            // Pre-answers the confirmation that the log-out tap asks for, so the log-out goes
            // ahead.
            HostApp.Answers.Enqueue("Yes");
            await HostApp.Tap(Common.MasterPage.Master, "slLogout");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.GetType().Name == "LoginPage"));
            Assert.Null(new SettingsService().GetSettingByName("Token"));
            Assert.Equal(string.Empty, Common.Token);
        }

        [Fact]
        public async Task LoginDetailsSavesAndRefusesAnEmptyUserName()
        {
            StartLoggedIn();
            await HostApp.Tap(Common.MasterPage.Master, "slLoginDetails");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.GetType().Name == "LoginDetails"));
            Page details = HostApp.CurrentPage;
            // The first save is made with an empty user name, which must be refused with the
            // requiredUsername message.
            details.FindByName<Entry>("txtUserName").Text = "";
            await HostApp.Tap(details, "btnSave");
            Assert.True(HostApp.WaitUntil(() => HostApp.Messages.Contains(ResourceMessage.requiredUsername)));
            details.FindByName<Entry>("txtUserName").Text = "other@example.com";
            details.FindByName<Entry>("txtPassword").Text = "pw";
            await HostApp.Tap(details, "btnSave");
            Assert.True(HostApp.WaitUntil(() => new SettingsService().GetLoginDetailsByName("Username")?.sValue == "other@example.com"));
        }

        [Fact]
        public async Task PreferencesSavesTheSettingsTheAppReads()
        {
            StartLoggedIn();
            await HostApp.Tap(Common.MasterPage.Master, "slPrefrences");
            Assert.True(HostApp.WaitUntil(() => HostApp.CurrentPage.GetType().Name == "PreferencesPage"));
            Page preferences = HostApp.CurrentPage;
            // Picker index 2 is saved as "2" and read back by the app as ImageQuality.High, and
            // the toggled switch is stored as "1".
            preferences.FindByName<Picker>("drpCompressPhotos").SelectedIndex = 2;
            preferences.FindByName<Switch>("swStorePhotos").IsToggled = true;
            await HostApp.Tap(preferences, "btnSave");
            // These are read straight after the tap, without polling, so the save must be complete
            // when Tap returns.
            Assert.Equal("2", new SettingsService().GetSettingByName("CompressPhotos").sValue);
            Assert.Equal("1", new SettingsService().GetSettingByName("StorePhotos").sValue);
            Assert.Equal(ImageQuality.High, Common.ImageQuality);
            Assert.Contains(ResourceMessage.prefSaved, HostApp.Messages);
        }
    }
}
