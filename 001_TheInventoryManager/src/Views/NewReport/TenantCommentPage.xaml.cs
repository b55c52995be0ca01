/*
 * Shows the tenant comments and comment photos for one inventory item. The constructor stores the
 * inventory and item ids and creates the report service. Each time the page appears, the comments
 * are fetched and rebuilt as labels in stkComments, then the photos are fetched into a flow view
 * whose height is worked out from its row count. Photos are only looked up when at least one
 * comment exists. Tapping a photo opens a popup with its base64 image, and the custom back button
 * pops the page.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Pages;
using TheInventoryManager.Domain.Database;
using TheInventoryManager.Domain.Server;
using TenantApprovalTenantComments = TheInventoryManager.Domain.Server.TenantApprovalTenantComments;
using TheInventoryManager.Resource;
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TenantCommentPage : ContentPage
    {
        #region "Objects"

        /// <summary>
        /// Created in the constructor and shared by the comment and photo loads.
        /// </summary>
        public Services.ReportService reportService;
        /// <summary>
        /// Set in the constructor together with ItemId; the pair is the query key for both the
        /// comment and photo lookups.
        /// </summary>
        public int InventoryId;
        public int ItemId;
        #endregion

        #region "Control Events"

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TenantCommentPage"/> class.
        /// </summary>
        /// <param name="inventoryId">The inventory id.</param>
        /// <param name="itemId">The item id.</param>

        public TenantCommentPage(int inventoryId, int itemId)
        {
            InitializeComponent();
            // Turns off the iOS safe-area insets for this page.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            Common.Orientation(TheInventoryManager.Utility.Orientation.Unspecified);

            // On Windows platforms the native navigation bar and back button are hidden and the
            // page's own grdNavigationBar is shown instead; its back tap goes to Back_Tapped.
            if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.Windows)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
            }
            reportService = new Services.ReportService();
            InventoryId = inventoryId;
            ItemId = itemId;
        }
        #endregion

        #region "Page Events"
        /// <summary>
        /// Called when [appearing].
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the data is reloaded each time rather than once per
            // page instance.
            LoadCommentData();
        }

        #endregion
        #endregion

        #region "Methods"

        public void LoadCommentData()
        {
            try
            {
                // The loading dialog is hidden in the finally block, so it closes on success, on
                // an empty result and on an exception.
                UserDialogs.Instance.ShowLoading("Loading..");
                List<TenantApprovalTenantComments> tenantComments = reportService.GetTenantComment(InventoryId, ItemId);
                // A null or empty result skips both binding and the photo lookup, leaving whatever
                // was shown before in place.
                if (tenantComments != null && tenantComments.Count > 0)
                {
                    BindComments(tenantComments);
                    // Exceptions from the photo load are rethrown there and end up in the catch
                    // below, which logs them and shows the message.
                    GetCommentPhotosByInvId();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public void BindComments(List<TenantApprovalTenantComments> mTenantComments)
        {
            // Cleared first so that repeated loads replace the labels instead of appending
            // duplicates.
            stkComments.Children.Clear();
            foreach (TenantApprovalTenantComments commentObj in mTenantComments)
            {
                Label commentHeader = new Label
                {
                    Margin = 0,
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontFamily = fontMedium,
                    Text =commentObj.TenantComment
                };
                stkComments.Children.Add(commentHeader);
            }
        }

        /// <summary>
        /// A field initializer, so it is assigned before the constructor body runs and is ready
        /// before BindComments uses it. iOS and Android get a font name, and any other platform
        /// gets an asset path with a font name.
        /// </summary>
        public string fontMedium = Xamarin.Forms.Device.RuntimePlatform == "iOS" ? "HelveticaNeue MediumCond" : Xamarin.Forms.Device.RuntimePlatform == "Android" ? "HelveticaRegular" : "/Assets/Fonts/HelveticaRegular.otf#HelveticaNeue MediumCond";


        public void GetCommentPhotosByInvId()
        {
            try
            {
                List<Domain.Server.TenantApprovalTenantCommentsPhotos> tenantPhotos = reportService.GetTenantCommentPhotos(InventoryId, ItemId);
                if (tenantPhotos != null)
                {
                    double lastRow = 0;
                    double columnwidth = 0;
                    // columnwidth is the number of photos expected per row. It depends on
                    // landscape versus portrait, iOS versus other platforms, and tablet versus
                    // phone.
                    if (App.ScreenWidth > App.ScreenHeight)
                    {
                        if (Device.OS == TargetPlatform.iOS)
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                columnwidth = 9;
                            }
                            else
                            {
                                columnwidth = 6;
                            }
                        }
                        else
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                columnwidth = 8;
                            }
                            else
                            {
                                columnwidth = 5;
                            }
                        }
                    }
                    else
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            columnwidth = 6;
                        }
                        else
                        {
                            columnwidth = 2;
                        }
                    }
                    // Rounds up so that a partly filled last row still counts. For example, 7
                    // photos on a portrait phone with 2 per row give ceiling(3.5) = 4 rows.
                    lastRow = Math.Ceiling(Convert.ToDouble(tenantPhotos.Count) / columnwidth);
                    // Each row is given 110 units, so the 4 rows in that example request a height
                    // of 440.
                    flvItemPhotos.HeightRequest = lastRow * 110;
                    flvItemPhotos.FlowItemsSource = tenantPhotos.ToList();
                }
            }
            catch (Exception ex)
            {
                // Passes the failure on to LoadCommentData's handler.
                throw ex;
            }
        }
        #endregion

        #region "Event Handlers"

        private void Back_Tapped(object sender, EventArgs e)
        {
            // The task returned by PopAsync is not awaited.
            this.Navigation.PopAsync();
        }
        private void btnImage_SinglePress(object sender, EventArgs e)
        {
            try
            {
                Domain.Database.TenantApprovalTenantCommentsPhotos objPhotos;
                // The tapped grid's binding context is the photo item. The as-cast yields null for
                // any other type, which the check below treats as no photo.
                objPhotos = ((BindableObject)((Extention.ExtGrid)sender)).BindingContext as Domain.Database.TenantApprovalTenantCommentsPhotos;
                // A photo opens only with a positive Id and non-empty base64 data; otherwise the
                // no-photo message is shown.
                if (objPhotos != null && objPhotos.Id > 0 && !string.IsNullOrEmpty(objPhotos.PhotoBase64))
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new Views.Popup.TenantCommentPopupPage(objPhotos.PhotoBase64), true);
                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.strNoPhotoFound);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
        #endregion
    }
}
