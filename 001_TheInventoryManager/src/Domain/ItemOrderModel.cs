/*
 * Plain data holder for one row of an item order list. GetItemOrder and GetItemOrder2 fill
 * different subsets of its properties, and GetItemOrder sets TypeID, not TypeId.
 */
using Dropbox.Api;
using static Dropbox.Api.Sharing.ListFileMembersIndividualResult;

namespace TheInventoryManager.Domain
{
    public class ItemOrderModel
    {
        public string RoomName { get; set; }
        public string Name{ get; set; }
        public string RoomNames { get; set; }
        public int TypeId { get; set; }
        public int InvID { get; set; }
        public int RoomId { get; set; }
        public int ItemID { get; set; }
        public int TypeID { get; set; }
        public int OrderNo { get; set; }
    }

}
