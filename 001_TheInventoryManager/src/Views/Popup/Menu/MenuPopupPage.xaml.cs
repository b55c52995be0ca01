using Rg.Plugins.Popup.Pages;
using System;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// The menu items.
        /// </summary>
        private string[] menuItems;

        /// <summary>
        /// Occurs when is refresh.
        /// </summary>
        public event EventHandler isRefresh;

        // app font-family 
        string appFontFamily = Device.RuntimePlatform == "iOS" ? "HelveticaNeue MediumCond" : Device.RuntimePlatform == "Android" ? "HelveticaRegular" : "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";
       
        public MenuPopupPage(string reportType, string[] menuItems)
        {
            InitializeComponent();
            this.menuItems = menuItems;
            // Title and menu rows are added into stkTitle and slMenuContent, which exist only
            // after InitializeComponent has run, so these calls must follow it.
            BindTitle(reportType);
            BindMenus(this.menuItems);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Binds the title.
        /// </summary>
        /// <param name="reportType">Report type.</param>
        public void BindTitle(string reportType)
        {
            // The title is the menuOption resource text followed directly by the report type. No
            // separator is added here, so any spacing must come from the resource.
            Label lblTitle = new Label
            {
                Margin = 0,
                FontAttributes = FontAttributes.None,
                FontFamily = appFontFamily,
                FontSize= 16,
                HorizontalTextAlignment=TextAlignment.Start,
                Text = Resource.ResourceMessage.menuOption+reportType,
                TextColor = Color.White,
                VerticalTextAlignment=TextAlignment.Center
            };
            stkTitle.Children.Add(lblTitle);
        }

        /// <summary>
        /// Binds the menus.
        /// </summary>
        /// <param name="menuItems">Menu items.</param>
        public void BindMenus(string[] menuItems)
        {
            try
            { 
                // Clearing first lets BindMenus be called again without stacking duplicate rows.
                // An empty array leaves the list empty. A null array throws inside the try and is
                // logged below.
                slMenuContent.Children.Clear();
                foreach (var menuName in menuItems)
                {
                   
                    Grid grdMenu = new Grid()
                    {
                        Margin=0,
                        Padding=0,
                        ColumnSpacing=0,
                        RowSpacing=0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions= LayoutOptions.FillAndExpand
                    };
                    // Each option row has a fixed height of 50, so N options make a list 50*N tall
                    // (6 options give 300). The ScrollView in the XAML scrolls when this exceeds
                    // the space left between header and cancel row.
                    grdMenu.RowDefinitions.Add(new RowDefinition() { Height = 50 });

                    Label lblMenuName = new Label
                    {
                        Margin=new Thickness(10,0,10,0),
                        FontAttributes = FontAttributes.None,
                        FontFamily = appFontFamily,
                        FontSize= 16,
                        HorizontalTextAlignment=TextAlignment.Start,
                        Text = menuName.ToString(),
                        TextColor = Color.Black,
                        VerticalTextAlignment=TextAlignment.Center
                    };
                    grdMenu.Children.Add(lblMenuName, 0, 0);

                    BoxView boxviewSep = new BoxView
                    {
                        Margin = 0,
                        CornerRadius = 0,
                        HeightRequest = 1,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        Color = Color.LightGray
                    };
                    // The separator shares row 0 with the label. EndAndExpand pins its 1-unit
                    // height to the bottom of the 50-unit row, drawing a line under each option.
                    grdMenu.Children.Add(boxviewSep, 0, 0);
              
                    var gestureRecognizer = new TapGestureRecognizer();
                    // The grid is disabled first, so further taps on the same row do nothing while
                    // the popups close.
                    gestureRecognizer.Tapped += (s, e) =>
                    {
                        ((Grid)s).IsEnabled = false;
                        // The label text is read when the tap happens. It is the option string
                        // passed in, so the caller gets the option name rather than the grid.
                        string selectedMenu = lblMenuName.Text;
                        // This removes every popup on the navigation stack, not only this page,
                        // before the choice is reported.
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
                        // The chosen option travels as the event sender and EventArgs is always
                        // Empty, so subscribers must read the option from the sender.
                        isRefresh.Invoke(selectedMenu, EventArgs.Empty);
                    };
                    grdMenu.GestureRecognizers.Add(gestureRecognizer);
                    slMenuContent.Children.Add(grdMenu);
                }
            }
            catch (Exception ex)
            {
                // The error is logged with its full trace and its message is shown to the user.
                // Rows added before the failure stay in the list.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Animations the in.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                // A zero-length scale to 0 snaps the content out of view, so the 500 ms bounce
                // always starts from nothing rather than from the current scale.
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Raises the background clicked event.
        /// </summary>
        /// <returns><c>true</c>, if background clicked was caned, <c>false</c> otherwise.</returns>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        /// <summary>
        /// Raises the back button pressed event.
        /// </summary>
        /// <returns><c>true</c>, if back button pressed was caned, <c>false</c> otherwise.</returns>
        protected override bool OnBackButtonPressed()
        {
            // Back closes all open popups, not just this one, before the base handling runs.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);//true default
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Lbls the close popup tapped.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Btns the cancel clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void BtnCancel_Clicked(object sender, EventArgs e)
        {
            try
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
     
        /// <summary>
        /// Fs the mv popup menu item tapped.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void FlvMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                ListView listView = sender as ListView;
                if (listView != null)
                {
                    // Clearing the selection lets the same entry be tapped again and raise
                    // ItemTapped once more.
                    listView.SelectedItem = null;
                }
                // The as-cast yields null for a non-string item, and that null is then passed on
                // as the sender.
                string menuName = e.Item as string;
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
                // Same contract as the tap handler in BindMenus: the selected name is the sender
                // and EventArgs is Empty.
                isRefresh.Invoke(menuName, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Releases all resource used by the <see cref="T:TheInventoryManager.Views.Popup.Menu.MenuPopupPage"/> object.
        /// </summary>
        /// <remarks>Call <see cref="Dispose"/> when you are finished using the <see cref="T:TheInventoryManager.Views.Popup.Menu.MenuPopupPage"/>. The
        /// <see cref="Dispose"/> method leaves the <see cref="T:TheInventoryManager.Views.Popup.Menu.MenuPopupPage"/> in an unusable state. After
        /// calling <see cref="Dispose"/>, you must release all references to the
        /// <see cref="T:TheInventoryManager.Views.Popup.Menu.MenuPopupPage"/> so the garbage collector can reclaim the memory that the
        /// <see cref="T:TheInventoryManager.Views.Popup.Menu.MenuPopupPage"/> was occupying.</remarks>
        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

    }
}
