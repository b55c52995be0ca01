/*
 * Lists the sections of an inventory for reordering and writes new order numbers back to SQLite.
 * GetSectionByOrder reads headers through ItemRepository and keeps a header only when two checks
 * pass: CheckRoomName must find an item whose location matches its name, and its template type
 * must fit its CheckOutGeneral flag. It returns SectionOrderModels. UpdateRoomOrderByItemID stores
 * an edited OrderNo against the same InspectionHeaderID and ItemID that those models carry.
 */
using System.Collections.Generic;
using SQLite;
using TheInventoryManager.Domain;
using static TheInventoryManager.Views.NewReport.MenuOptions.SectionOrderPage;

using TheInventoryManager.Model.InspectionItem;
using TheInventoryManager.Model.Rooms;
using TheInventoryManager.Repositories;

namespace TheInventoryManager.Controller
{
    public class DAL_SectionOrder
    {
        public List<SectionOrderModel> GetSectionByOrder(int inventoryid)
        {
            List<SectionOrderModel> myOrderModel = new List<SectionOrderModel>();
            RoomRepository roomRepo = new RoomRepository();
            SectionOrderModel mySectionModel;
            ItemRepository itemRepo = new ItemRepository();

            List<InspectionItemHeader> inspectionItemHeaders = new List<InspectionItemHeader>();
            inspectionItemHeaders = itemRepo.GetHeaderListOnInventoryId(inventoryid);
            foreach(var c in inspectionItemHeaders)
            {
                // The type number is cast to enumNoAccessRoom and compared by name. A number with
                // no enum member becomes its digits as text, so it matches none of the names
                // checked below.
                enumNoAccessRoom typeis= (enumNoAccessRoom)c.TemplateTypeNumber;
                string isNoAccessRoom = typeis.ToString();
                List<InspectionItem> inspectionItem = new List<InspectionItem>();
                inspectionItem = itemRepo.GetInspectionItemListForValidate(inventoryid, c.ItemID);
                // Items are fetched once per header, so each section costs one repository query.
                var sectionNameCheck = CheckRoomName(inspectionItem, c.ItemName);
                {
                    if (sectionNameCheck == true)
                    {
                        mySectionModel = new SectionOrderModel();
                        mySectionModel.Name = c.ItemName;
                        mySectionModel.InvID = c.InspectionHeaderID;
                        // The fallback counts only the headers added so far, not all that were
                        // read: if the first kept header has order 0, it gets 1.
                        mySectionModel.OrderNo = c.ItemSortOrder == 0 ? myOrderModel.Count + 1 : c.ItemSortOrder;
                        mySectionModel.ItemID = c.ItemID;
                        // Headers not flagged CheckOutGeneral are kept for the Access and NoAccess
                        // types; flagged ones are kept only for Full.
                        if (c.CheckOutGeneral == false)
                        {
                            if (isNoAccessRoom == "Access" || isNoAccessRoom == "NoAccess")
                            {
                                myOrderModel.Add(mySectionModel);
                            }

                        }
                        else if (c.CheckOutGeneral == true)
                        {
                            if (isNoAccessRoom == "Full")
                            {
                                myOrderModel.Add(mySectionModel);
                            }
                        }
                    }
                }
            }
            return myOrderModel;
        }
        public void UpdateRoomOrder(RoomOrderModel model)
        {
            using (SQLiteConnection dbConn = new SQLiteConnection(DataAccess.DatabasePath, SQLiteOpenFlags.ReadWrite))
            {
                // Rooms are keyed by InventoryID and RoomLabel, so the model's Name must hold the
                // room label. Every room with that label in the inventory gets the same number.
                dbConn.Execute("Update invrooms SET RoomOrderNo = ? WHERE InventoryID = ? AND RoomLabel = ?", model.OrderNo, model.InvID, model.Name);
            }
        }

        public void UpdateRoomOrderByItemID(SectionOrderModel model)
        {
            using (SQLiteConnection dbConn = new SQLiteConnection(DataAccess.DatabasePath, SQLiteOpenFlags.ReadWrite))
            {
                // InvID here is the InspectionHeaderID that GetSectionByOrder put into the model.
                dbConn.Execute("Update inspectionItemHeader SET ItemSortOrder = ? WHERE InspectionHeaderID = ? AND ItemID = ?", model.OrderNo, model.InvID, model.ItemID);
            }
        }

        /// <summary>
        /// True when any item's LocationDescription equals the header exactly, with case counting;
        /// false for a null or empty list.
        /// </summary>
        public bool CheckRoomName(List<InspectionItem> inspectionItem, string header)
        {
            bool flag = false;
            if (inspectionItem != null && inspectionItem.Count > 0)
            {
                foreach (var CheckList in inspectionItem)
                {
                    if (header == CheckList.LocationDescription)
                    {
                        flag = true;
                    }
                }
            }
            return flag;
        }
    }
}
