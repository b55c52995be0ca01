/*
 * Data holder for one section row: its name, its order number, and the InvID and ItemID keys used
 * to save that order.
 */
using Dropbox.Api;
using static Dropbox.Api.Sharing.ListFileMembersIndividualResult;

namespace TheInventoryManager.Domain
{
    public class SectionOrderModel
    {
        public string Name { get; set; }
        public int InvID { get; set; }
        public int OrderNo { get; set; }
        public int ItemID { get; set; }

    }

}
