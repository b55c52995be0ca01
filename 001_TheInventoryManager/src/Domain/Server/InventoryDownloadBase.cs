/*
 * Holds one downloaded inventory: a single address, property info and additional-questions record,
 * plus lists of rooms, item data, SOC data, actions, inspection headers and items, and photos. It
 * overlaps with Export, but here the lists are named SOCDatas and ActionsList, and it carries
 * photos but no signatures, issue drafts or log. Code copying between the two must map those names
 * by hand.
 */
using System.Collections.Generic;
using TheInventoryManager.Domain.Database;
using TheInventoryManager.Domain.Local;

namespace TheInventoryManager.Domain.Server
{
    public class InventoryDownloadBase
    {
        public AddressData AddressData { get; set; }
        public PropertyInfo PropertyInfo { get; set; }
        public InvAdditionalQuestion InvAdditionalQuestion { get; set; }

        public List<InvRoom> InvRooms { get; set; }
        public List<InvData> InvDatas { get; set; }
        public List<SOCdata> SOCDatas { get; set; }
        public List<Actions> ActionsList { get; set; }

        public List<InspectionItemHeader> InspectionItemHeaders { get; set; }
        public List<InspectionItem> InspectionItems { get; set; }
        public List<InvPhoto> InvPhotos { get; set; }


        /// <summary>
        /// Creates each nested object and list, so a download with no rows still has empty,
        /// non-null members.
        /// </summary>
        public InventoryDownloadBase()
        {
            this.AddressData = new AddressData();
            this.PropertyInfo = new PropertyInfo();
            this.InvAdditionalQuestion = new InvAdditionalQuestion();
            InvRooms = new List<InvRoom>();
            InvDatas = new List<InvData>();
            SOCDatas = new List<SOCdata>();
            ActionsList = new List<Actions>();
            InspectionItemHeaders = new List<InspectionItemHeader>();
            InspectionItems = new List<InspectionItem>();
            InvPhotos = new List<InvPhoto>();
        }
    }


}
