/*
 * Shows a list of rows that the user reorders one step at a time and then saves. OrderPage<T>
 * copies the rows into an ObservableCollection bound to a ListView, so each Move shows at once.
 * Save walks the collection and hands each row with its 1-based position to the savePosition
 * delegate, then pops the page. Each subclass supplies only a title, the rows loaded from a
 * service, the property shown on each row and a delegate that writes one position through that
 * service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    /// <summary>
    /// A list the clerk puts in order: pick a row, move it up or down; Save writes each row's
    /// new position (1, 2, 3 ...) through savePosition and goes back.
    /// </summary>
    public class OrderPage<T> : ContentPage
    {
        /// <summary>
        /// A copy of the rows passed in, so moving rows here never reorders the caller's sequence;
        /// the ListView follows its changes.
        /// </summary>
        readonly ObservableCollection<T> rows;
        readonly Action<T, int> savePosition;
        ListView lstOrder;
        Button btnUp, btnDown, btnSave;

        public OrderPage(string title, IEnumerable<T> rows, string displayMember, Action<T, int> savePosition)
        {
            Title = title;
            this.rows = new ObservableCollection<T>(rows);
            this.savePosition = savePosition;
            lstOrder = new ListView { ItemsSource = this.rows, ItemTemplate = new DataTemplate(typeof(TextCell)) };
            // displayMember is a binding path on T, so it must name a property of T; the
            // subclasses pass nameof for it.
            lstOrder.ItemTemplate.SetBinding(TextCell.TextProperty, displayMember);
            btnUp = new Button { Text = "Move Up" };
            btnUp.Clicked += (s, e) => Move(-1);
            btnDown = new Button { Text = "Move Down" };
            btnDown.Clicked += (s, e) => Move(1);
            btnSave = new Button { Text = "Save", BackgroundColor = Color.FromHex("#0274BE"), TextColor = Color.White };
            btnSave.Clicked += btnSave_Clicked;
            Content = new StackLayout
            {
                Padding = 10,
                Children = { lstOrder, new StackLayout { Orientation = StackOrientation.Horizontal, Children = { btnUp, btnDown, btnSave } } }
            };
        }

        void Move(int step)
        {
            // Example: with rows [A, B, C] and C selected, Move(-1) gives from 2 and to 1, and the
            // rows become [A, C, B]; Move(1) on C gives to 3, which fails to < Count, so nothing
            // moves. With nothing selected, from is -1 and nothing moves either.
            int from = lstOrder.SelectedItem == null ? -1 : rows.IndexOf((T)lstOrder.SelectedItem);
            int to = from + step;
            if (from >= 0 && to >= 0 && to < rows.Count)
                rows.Move(from, to);
        }

        async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Positions start at 1 and follow the on-screen order. If one call throws, the
                // rows before it are already written, the loop stops and the page stays open with
                // the error shown and logged.
                for (int i = 0; i < rows.Count; i++)
                    savePosition(rows[i], i + 1);
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }

    /// <summary>The report's rooms (invrooms.RoomOrder); the property areas at order 0 stay out.</summary>
    public class RoomOrderPage : OrderPage<invrooms>
    {
        /// <summary>
        /// Sets RoomOrder on the row and then passes the whole row to UpdateInvRoomsOrder; the
        /// other subclasses instead pass the position along with keys taken from the row.
        /// </summary>
        public RoomOrderPage(int inventoryId)
            : base("Room Order", new RoomService().GetAllInvRoomOrders(inventoryId), nameof(invrooms.RoomLabel),
                   (room, position) => { room.RoomOrder = position; new RoomService().UpdateInvRoomsOrder(room); })
        {
        }
    }

    /// <summary>The sections of an inspection report (InspectionItemHeader.InspectionSectionPosition).</summary>
    public class SectionOrderPage : OrderPage<InspectionItemHeader>
    {
        public SectionOrderPage(int inventoryId)
            : base("Section Order", new SectionItemService().GetAllInspItemsHeader(inventoryId), nameof(InspectionItemHeader.InspectionCategoryName),
                   (header, position) => new SectionItemService().UpdateItemHeaderPossition(position, inventoryId, header.InspectionCategoryName))
        {
        }
    }

    /// <summary>The items of one section of an inspection report (InspectionItemHeader.ItemPosition).</summary>
    public class ItemOrderPage : OrderPage<InspectionItemHeader>
    {
        public ItemOrderPage(int inventoryId, string categoryName)
            : base("Item Order", new SectionItemService().GetItemHeaderBycateName(inventoryId, categoryName), nameof(InspectionItemHeader.ItemName),
                   (header, position) => new SectionItemService().UpdateItemHeaderItemPossition(position, inventoryId, header.ItemID, categoryName))
        {
        }
    }

    /// <summary>The schedule of condition lines (socdata.ItemPosition).</summary>
    public class SocOrderPage : OrderPage<socdata>
    {
        public SocOrderPage(int inventoryId)
            : base("SOC Order", new SOCItemService().GetAllSocData(inventoryId), nameof(socdata.SOCitem),
                   (soc, position) => new SOCItemService().UpdateSocPossition(position, inventoryId, soc.SOCid))
        {
        }
    }
}
