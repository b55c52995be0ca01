/*
 * Lists the "Key Exchange" records of one inventory in a popup and reports which one the user
 * picks. Each time the page appears, it reloads the records into flvKeysData while a loading
 * indicator shows, and any errors are logged and shown to the user. Tapping a record closes the
 * popup and raises referesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.MovePhotos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeyExchangeMovePopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public SectionItemService sectionItemService;
        public List<invdata> invDatas;
        public event EventHandler referesh;
        public int inventoryId;
        public KeyExchangeMovePopupPage(int inventoryId)
        {
            InitializeComponent();
            sectionItemService = new SectionItemService();
            invDatas = new List<invdata>();
            this.inventoryId = inventoryId;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the list is reloaded whenever the popup is shown again.
            GetAllKeyExchangeData(inventoryId);
        }

        public void GetAllKeyExchangeData(int inventoryId)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...");
                invDatas = sectionItemService.GetAllKeyData(inventoryId, "Key Exchange");
                // With no records, ItemsSource is left as it was, so any earlier list stays
                // visible.
                if (invDatas.Count() > 0)
                {
                    flvKeysData.ItemsSource = invDatas.ToList();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);

            }
            finally
            {
                // Sits in finally so the loading indicator is hidden even when loading throws.
                UserDialogs.Instance.HideLoading();
            }
        }

        private void CloseTap_Tapped(object sender, EventArgs e)
        {
            PopupService.ClosePopup();
        }

        private void flvKeysData_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (flvKeysData.SelectedItem is invdata obj)
            {
                PopupService.ClosePopup();
                // Subscribers get the picked record's item_id as the sender argument, not this
                // page, and null event args.
                referesh?.Invoke(obj.item_id, null);
            }
        }
    }
}
