// Stand-in for the phone: starts the app the way MainActivity does (Forms init, the platform's
// services, new App(), OnStart), answers its dialogs from a queue and records what it shows.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TheInventoryManager.Host
{
    public static class HostApp
    {
        /// <summary>Answers for the next alerts, confirmations, action sheets and prompts, in order: a button's text.</summary>
        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();
        /// <summary>Every alert, toast and message text the app has shown.</summary>
        public static List<string> Messages { get; } = new List<string>();
        /// <summary>Image files that the camera and the gallery hand over next (the device is a stand-in).</summary>
        public static ConcurrentQueue<string> Photos => Plugin.Media.CrossMedia.Captures;
        public static List<Uri> OpenedUris { get; } = new List<Uri>();
        public static bool Quit { get; set; }
        public static string DataDir { get; private set; }
        public static App App { get; private set; }

        static bool initialised;

        /// <summary>Starts the app on a data folder (its databases in DataDir/databases, its files in DataDir/files; the phone's personal folder is files/Documents).</summary>
        public static App Start(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(Path.Combine(DataDir, "databases"));
            Directory.CreateDirectory(Path.Combine(DataDir, "files", "Documents"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(DataDir, "files"));
            lock (Messages) Messages.Clear();
            while (Answers.TryDequeue(out _)) { }
            while (Photos.TryDequeue(out _)) { }
            Plugin.Media.CrossMedia.Folder = Path.Combine(DataDir, "files", "Pictures");
            Plugin.Settings.CrossSettings.Folder = Path.Combine(DataDir, "files", "Settings");
            PCLStorage.FileSystem.LocalStoragePath = Path.Combine(DataDir, "files");
            Dropbox.Api.DropboxClient.Root = Path.Combine(DataDir, "dropbox");
            if (!initialised)
            {
                Init();
                initialised = true;
            }
            // As MainActivity before LoadApplication: the screen in Forms units, and the version, here the
            // versionName of the Android head's AndroidManifest.xml.
            App.ScreenWidth = (int)Device.Info.ScaledScreenSize.Width;
            App.ScreenHeight = (int)Device.Info.ScaledScreenSize.Height;
            App.AppVersionName = "3.0";
            PopupNavigation.PopAllAsync(false);
            // A new start is a new process: no session is held until the app reads the stored one.
            Common.UserName = Common.Password = Common.Token = Common.FullName = Common.EmailAddress = null;
            Common.AccountNumber = Common.UserId = 0;
            App = new App();
            Application.Current = App;
            App.DescendantAdded += (s, e) => { if (e.Element is Page page) Enable(page); };
            App.ModalPushing += (s, e) => Enable(e.Modal);
            Enable(App.MainPage);
            Watch(App.MainPage);
            App.MainPage.SendAppearing();
            // Forms' FlyoutPage doesn't pass Appearing on; on the phone the start page (its detail) appears with it.
            (App.MainPage as FlyoutPage)?.Detail.SendAppearing();
            typeof(Application).GetMethod("SendStart", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.Invoke(App, null);
            return App;
        }

        static void Init()
        {
            Device.PlatformServices = new PlatformServices();
            Device.Info = new HostDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DeviceServices.Register();
            HttpClientFactory.BaseAddress = Environment.GetEnvironmentVariable("TIM_SERVER") ?? "http://127.0.0.1:5080/";

            PopupNavigation.Instance.Pushed += (s, e) => Enable(e.Page);
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(HostApp), Page.AlertSignalName, (page, args) =>
            {
                Record(args.Message);
                args.SetResult(args.Cancel == null || Answer(args.Cancel) == args.Accept);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(HostApp), Page.ActionSheetSignalName, (page, args) =>
            {
                Record(args.Title);
                args.SetResult(Answer(args.Cancel));
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(typeof(HostApp), Page.PromptSignalName, (page, args) =>
            {
                Record(args.Message);
                args.SetResult(Answer(null));
            });
        }

        static string Answer(string otherwise) => Answers.TryDequeue(out var answer) ? answer : otherwise;

        internal static void Record(string text)
        {
            lock (Messages) Messages.Add(text);
        }

        static readonly System.Reflection.PropertyInfo platformEnabled = typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled));

        /// <summary>A page on screen has a renderer: only then does Forms send its dialogs. Its child pages come with it.</summary>
        static void Enable(Page page)
        {
            if (page == null) return;
            platformEnabled.SetValue(page, true);
            foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
                Enable(child);
            if (page is FlyoutPage flyout) { Enable(flyout.Flyout); Enable(flyout.Detail); }
        }

        /// <summary>What the renderers do: a page that comes on screen gets Appearing, the one it covers Disappearing.</summary>
        static void Watch(Page page)
        {
            if (page is FlyoutPage flyout)
            {
                Watch(flyout.Detail);
                flyout.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(FlyoutPage.Detail)) flyout.Detail?.SendDisappearing(); };
                flyout.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName != nameof(FlyoutPage.Detail)) return;
                    Watch(flyout.Detail);
                    flyout.Detail.SendAppearing();
                };
            }
            else if (page is NavigationPage navigation)
            {
                navigation.Pushed += (s, e) => { PreviousOf(navigation)?.SendDisappearing(); e.Page.SendAppearing(); };
                navigation.Popped += (s, e) => { e.Page.SendDisappearing(); navigation.CurrentPage.SendAppearing(); };
            }
        }

        static Page PreviousOf(NavigationPage navigation)
        {
            var stack = navigation.Navigation.NavigationStack;
            return stack.Count > 1 ? stack[stack.Count - 2] : null;
        }

        /// <summary>The page the user sees: the top popup, else the top modal page, else the flyout's detail page.</summary>
        public static Page CurrentPage
        {
            get
            {
                if (PopupNavigation.PopupStack.Count > 0) return PopupNavigation.PopupStack.Last();
                var modal = App.MainPage.Navigation.ModalStack;
                return Visible(modal.Count > 0 ? modal.Last() : App.MainPage);
            }
        }

        static Page Visible(Page page)
        {
            while (true)
            {
                if (page is FlyoutPage flyout) page = flyout.Detail;
                else if (page is NavigationPage navigation) page = navigation.CurrentPage;
                else if (page is TabbedPage tabs && tabs.CurrentPage != null) page = tabs.CurrentPage;
                else return page;
            }
        }

        /// <summary>Taps the element named x:Name on the page, as a finger would: its Clicked, its tap gesture, its press.</summary>
        public static Task Tap(Element page, string name) => Tap(page.FindByName<View>(name) ?? throw new ArgumentException("no element " + name));

        public static Task Tap(View view)
        {
            if (view is Button button) button.SendClicked();
            else if (view is ImageButton imageButton) imageButton.SendClicked();
            else if (view is Extention.ExtGrid grid && !view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) grid.SignlepressEvent(grid, EventArgs.Empty);
            else foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view);
            return Task.CompletedTask;
        }

        /// <summary>Waits until the condition holds (the app's handlers run on their own), at most ten seconds.</summary>
        public static bool WaitUntil(Func<bool> condition, int milliseconds = 10000)
        {
            var until = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < until)
            {
                try { if (condition()) return true; } catch (Exception) { }
                Thread.Sleep(50);
            }
            return condition();
        }

        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "data"));
            WaitUntil(() => CurrentPage != null, 2000);
            var page = CurrentPage;
            Console.WriteLine("The Inventory Manager started; it shows " + page.GetType().FullName + (string.IsNullOrEmpty(page.Title) ? "" : " (" + page.Title + ")"));
            lock (Messages) foreach (var message in Messages) Console.WriteLine("message: " + message);
        }
    }
}
