/*
 * Shows the issue drafts saved for one inventory and lets the user delete them. The list is
 * reloaded from IssueDraftService every time the page appears and after each deletion. Each
 * draft's totalPhotos is filled in with a separate count query. Tapping a row opens an option
 * menu; choosing Delete opens a confirmation popup, and confirming deletes the draft and reloads
 * the list. Leaving the page or disposing it forces a full garbage collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.Confirmation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions.FixFloPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueDraftListPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Set once in the constructor; every reload and every photo count uses it.
        /// </summary>
        private int inventoryId;
        /// <summary>
        /// Replaced as a whole on each reload, so it starts empty until the page first appears.
        /// </summary>
        private List<IssueDraft> issueDrafts;
        private IssueDraftService draftService = new IssueDraftService();

        public IssueDraftListPage(int inventoryId)
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            Common.Orientation(Orientation.Unspecified);
            this.inventoryId = inventoryId;
            issueDrafts = new List<IssueDraft>();
            // On Windows platforms the native navigation bar and back button are hidden, and the
            // page's own grdNavigationBar is shown in their place.
            if (Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                grdNavigationBar.IsVisible = true;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloading here means the list also reflects changes made while other pages were on
            // top.
            GetAllIssueByInventoryId(inventoryId);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Makes one query for the list, then one count query per draft, so three drafts cost four
        /// service calls. Any failure is logged and shown, and the list keeps its previous state.
        /// </summary>
        public void GetAllIssueByInventoryId(int inventoryId)
        {
            try
            {
                issueDrafts = draftService.GetAllIssuesByInventoryId(inventoryId);
                if (issueDrafts.Count() > 0)
                {
                    issueDrafts.ForEach(x =>
                    {
                        x.totalPhotos = draftService.GetItemCountByInvData(inventoryId, x.Id);
                    });
                    lvDraftIssues.ItemsSource = issueDrafts;
                    slNoRecords.IsVisible = false;
                }
                else
                {
                    // Clearing the source removes stale rows, for example after the last draft has
                    // been deleted.
                    lvDraftIssues.ItemsSource = null;
                    slNoRecords.IsVisible = true;
                    lblNoRooms.Text = ResourceMessage.noIssueFound;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Only reachable where the custom navigation bar is shown, which is on Windows platforms.
        /// </summary>
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        private void LvDraftIssues_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Clearing the selection lets the same row be tapped again, since a row that stays
                // selected does not raise ItemTapped a second time.
                var listView = sender as ListView;
                if (listView != null)
                {
                    listView.SelectedItem = null;
                }
                // The lambdas below capture this draft, so the delete acts on the row that was
                // tapped.
                var issueDraft = e.Item as IssueDraft;
                var menuPopup = new RoomOptionMenuPopupPage(new string[] { "Delete" }, ResourceMessage.option);
                PopupNavigation.PushAsync(menuPopup, true);
                menuPopup.isRefresh += (menuSender, menuArgs) =>
                {
                    // The menu sends back the chosen option text as the sender.
                    if (menuSender as string == "Delete")
                    {
                        var confirmPopup = new DeleteConfirmationPopupPage(ResourceMessage.DeleteTitle, ResourceMessage.deleteIssueMessage, null);
                        PopupNavigation.PushAsync(confirmPopup, true);
                        confirmPopup.isRefresh += (confirmSender, confirmArgs) =>
                        {
                            // The confirmation popup sends its answer as the sender; a null sender
                            // converts to false and deletes nothing.
                            if (Convert.ToBoolean(confirmSender))
                            {
                                // The draft's media is deleted first, then the draft itself by the
                                // same Id, and then the list is reloaded.
                                draftService.DeleteDraftMediaById(issueDraft.Id);
                                draftService.DeleteIssueDraft(issueDraft.Id);
                                GetAllIssueByInventoryId(inventoryId);
                            }
                        };
                    }
                };
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
