/*
 * Handles a tap on an item row: it finds the view-model item by the row's bound id, briefly pulses
 * the row, stores the section, type and temporary item id in shared static fields, then opens the
 * add-item page for that item.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Settings;
using System;
using System.Linq;
using TheInventoryManager.Interfaces;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReviewPage : ContentPage, IDisposable
    {
        async void OnTapGestureRecognizerTappedItem(object sender, EventArgs e)
        {
            var stkitem = (StackLayout)sender;

            // The row's BindingContext holds the item id as an int.
            var item = _viewModel.Items.FirstOrDefault(x => x.item_id == (int)stkitem.BindingContext);

            // The row is disabled before the two 100 ms animations, so repeat taps are ignored.
            stkitem.IsEnabled = false;
            await stkitem.ScaleTo(1.1, 100, Easing.Linear);
            await stkitem.ScaleTo(1, 100, Easing.Linear);

            Common.sectionName = item.SectionName;
            Common.typeName = frmType.ClassId;
            Common.tempItemId = stkitem.ClassId;

            // The push is discarded rather than awaited, so the handler returns at once.
            _ = Navigation.PushAsync(new AddItemPage(inventoryId,drpRoomLabel.SelectedItem.ToString(), roomName, item.item_id,isExported,type,reportLayout,accountNo,true,item.SectionName,item.TypeName,null));
        }
        
    }
}
