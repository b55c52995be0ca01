/*
 * Compiled-XAML view that, on every size allocation, sets its notes field height from the app-wide
 * screen height minus 100.
 */
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.AddReportView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabView3 : ContentView
    {
        public TabView3()
        {
            InitializeComponent();
        }


        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // The allocated height is unused here; a screen height of 800 gives the notes field
            // 700.
            txtNotes.HeightRequest = App.ScreenHeight-100;
        }
    }
}
