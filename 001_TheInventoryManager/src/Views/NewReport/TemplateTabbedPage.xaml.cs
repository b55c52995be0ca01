/*
 * Lets the user start a new report for one account by switching between two child views, a
 * report-type view and a template view, inside stkMain. Both views are built once in the
 * constructor, and the same instances are re-added on every switch. The header buttons and
 * left/right swipes each clear stkMain, add the chosen view and toggle reportTypeBox and
 * templateTypeBox to mark the active tab. On Windows platforms the system navigation bar is hidden
 * and an in-page bar with its own back handler is shown instead.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using TheInventoryManager.Utility;

namespace TheInventoryManager.Views.NewReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemplateTabbedPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Account number handed to both child views when they are created.
        /// </summary>
        public int accountNo;
        public ReportTypePage reportTypePage;
        public TemplatePage templatePage;

        public TemplateTabbedPage(int accountNo)
        {
            try
            {
                // Must run first, because grdNavigationBar, stkMain and the two tab boxes come
                // from the XAML; if anything later throws, the error is logged and shown, and the
                // page may be left without a child view.
                InitializeComponent();

                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), false);
                Common.Orientation(Utility.Orientation.Unspecified);

                if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
                {
                    NavigationPage.SetHasNavigationBar(this, false);
                    Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
                    grdNavigationBar.IsVisible = true;
                }

                this.accountNo = accountNo;

                // Created once and reused, so switching tabs never rebuilds either view.
                reportTypePage = new ReportTypePage(this.accountNo);
                templatePage = new TemplatePage(this.accountNo);

                // Every recognizer routes to the same handler, which chooses the view from
                // e.Direction; all of them are attached to the report-type view.
                var SwipeGesture_Left = new SwipeGestureRecognizer();
                SwipeGesture_Left.Direction = SwipeDirection.Left;
                SwipeGesture_Left.Swiped += SwipeGestureRecognizer_Swiped;

                var SwipeGesture_Right = new SwipeGestureRecognizer();
                SwipeGesture_Right.Direction = SwipeDirection.Right;
                SwipeGesture_Right.Swiped += SwipeGestureRecognizer_Swiped;

                reportTypePage.GestureRecognizers.Add(SwipeGesture_Left);
                reportTypePage.GestureRecognizers.Add(SwipeGesture_Right);

                var SwipeGesture_Up = new SwipeGestureRecognizer();
                SwipeGesture_Up.Direction = SwipeDirection.Left;
                SwipeGesture_Up.Swiped += SwipeGestureRecognizer_Swiped;

                var SwipeGesture_Down = new SwipeGestureRecognizer();
                SwipeGesture_Down.Direction = SwipeDirection.Right;
                SwipeGesture_Down.Swiped += SwipeGestureRecognizer_Swiped;

                reportTypePage.GestureRecognizers.Add(SwipeGesture_Up);
                reportTypePage.GestureRecognizers.Add(SwipeGesture_Down);

                // The report-type tab is the initial selection, matching the state
                // BtnReportType_Clicked sets.
                stkMain.Children.Add(reportTypePage);
                reportTypeBox.IsVisible = true;
                templateTypeBox.IsVisible = false;
            }
            catch (Exception e)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                lblTitle.Text = "New Report";
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full blocking collection of all generations each time the page leaves the
            // screen.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        private void BtnReportType_Clicked(object sender, EventArgs e)
        {
            // Clearing first keeps exactly one child view in stkMain, so the tabs never stack.
            stkMain.Children.Clear();
            stkMain.Children.Add(reportTypePage);
            reportTypeBox.IsVisible = true;
            templateTypeBox.IsVisible = false;
        }

        private void BtnTemplateType_Clicked(object sender, EventArgs e)
        {
            stkMain.Children.Clear();
            stkMain.Children.Add(templatePage);
            reportTypeBox.IsVisible = false;
            templateTypeBox.IsVisible = true;
        }

        void btnBacktap(Object sender, EventArgs e)
        {
            // Returns to the previous page; the returned task is not awaited.
            Navigation.PopAsync();
        }

        public void Dispose()
        {
            // Only forces a collection; no fields or handlers are released here.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        private void SwipeGestureRecognizer_Swiped(object sender, SwipedEventArgs e)
        {
            try
            {
                // Left shows the template view and Right the report-type view, the same state
                // changes as the two buttons; Up and Down change nothing.
                switch (e.Direction)
                {
                    case SwipeDirection.Left:
                        stkMain.Children.Clear();
                        stkMain.Children.Add(templatePage);
                        reportTypeBox.IsVisible = false;
                        templateTypeBox.IsVisible = true;
                        break;
                    case SwipeDirection.Right:
                        stkMain.Children.Clear();
                        stkMain.Children.Add(reportTypePage);
                        reportTypeBox.IsVisible = true;
                        templateTypeBox.IsVisible = false;
                        break;
                    case SwipeDirection.Down:
                        break;
                    case SwipeDirection.Up:
                        break;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
