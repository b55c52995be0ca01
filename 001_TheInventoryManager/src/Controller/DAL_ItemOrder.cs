/*
 * Builds the item order list for a section and saves changes to it. GetItemOrder reads the
 * section's headers through ItemRepository, moves an "Other items" header to the end and maps each
 * header to an ItemOrderModel. GetItemOrder2 reads a room's items straight from SQLite and numbers
 * them. SaveUpdatedOrderModel hands one edited model back to the repository.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using TheInventoryManager.Domain;
using static TheInventoryManager.Views.NewReport.MenuOptions.ItemOrder;

using TheInventoryManager.Model.InspectionItem;
using TheInventoryManager.Model.Rooms;
using TheInventoryManager.Repositories;
using System.Linq;
using TheInventoryManager.Domain.Local;

namespace TheInventoryManager.Controller
{
    public class DAL_ItemOrder
    {
        /// <summary>
        /// Returns one ItemOrderModel per header of the named section in the given inventory, in
        /// the order the repository returns them, except that "Other items" is moved last.
        /// </summary>
        public List<ItemOrderModel> GetItemOrder(int inventoryid, string secName)
        {
            List<ItemOrderModel> myItemOrderModel = new List<ItemOrderModel>();
            ItemRepository itemRepo = new ItemRepository();
            ItemOrderModel myOrderModel;
            List<InspectionItemHeader> inspectionItemHeaders = new List<InspectionItemHeader>();
            inspectionItemHeaders = itemRepo.GetHeaderListBySecName(inventoryid, secName);
            var otherItems = new InspectionItemHeader();
            if (inspectionItemHeaders != null)
            {
                // Only the two spellings "Other items" and "Other Items" match, and the first
                // match is taken.
                otherItems = inspectionItemHeaders.Where(a => a.ItemName == "Other items" || a.ItemName == "Other Items").FirstOrDefault();
                if (otherItems != null)
                {
                    inspectionItemHeaders.Remove(otherItems);
                    // With four headers including Other items, three remain after removal, so it
                    // gets sort order 4 and is appended at the end. Any stored order it had is
                    // overwritten.
                    otherItems.ItemSortOrder = inspectionItemHeaders.Count + 1;
                    inspectionItemHeaders.Add(otherItems);
                }
            }
            foreach (var item in inspectionItemHeaders)
            {
                myOrderModel = new ItemOrderModel();
                myOrderModel.InvID = item.InspectionHeaderID;
                myOrderModel.ItemID = item.ItemID;
                myOrderModel.TypeID = item.TemplateTypeNumber;
                myOrderModel.Name = item.ItemName;
                // A stored order of 0 means none is set, so the position in the result is used
                // instead: headers with orders 0, 0 and 5 get 1, 2 and 5.
                myOrderModel.OrderNo = item.ItemSortOrder == 0 ? myItemOrderModel.Count + 1 : item.ItemSortOrder;
                myItemOrderModel.Add(myOrderModel);

            }
            return myItemOrderModel;
        }

        /// <summary>
        /// Reads every InspectionItem whose RoomId equals the argument and numbers them in query
        /// order; stored sort values are not read.
        /// </summary>
        public List<ItemOrderModel> GetItemOrder2(int RMInventoryID)
        {
            List<ItemOrderModel> _lst_itemModel = new List<ItemOrderModel>();
            ItemOrderModel _model;
            // Opened read-write and closed by the using block before the list is returned.
            using (SQLiteConnection dbConn = new SQLiteConnection(DataAccess.DatabasePath, SQLiteOpenFlags.ReadWrite))
            {
                var lstItems = dbConn.Query<InspectionItem>("Select * from InspectionItem where RoomId = ?", RMInventoryID);
                int order = 0;
                // Each item appears once, numbered 1 upward with no gaps: three items give order
                // numbers 1 to 3.
                foreach (var _item in lstItems)
                {

                    _model = new ItemOrderModel();
                    _model.InvID = _item.ROID;
                    _model.RoomId = _item.RoomId;
                    _model.OrderNo = ++order;
                    _model.Name = _item.Item;
                    _lst_itemModel.Add(_model);

                }

                return _lst_itemModel;

            }
        }

        /// <summary>
        /// Persists the edited order through ItemRepository.UpdateItemOrder, which decides which
        /// fields are written.
        /// </summary>
        public void SaveUpdatedOrderModel(ItemOrderModel model)
        {
            ItemRepository itemRepo = new ItemRepository();
            itemRepo.UpdateItemOrder(model);
        }
    }
}
