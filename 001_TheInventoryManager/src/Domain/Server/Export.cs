/*
 * Bundles everything an export carries in one object: a log record; a single address, property
 * info and additional-questions record; and lists of rooms, item data, inspection headers and
 * items, SOC data, signatures, actions and issue drafts. It also holds a free-text ExportInfo and
 * a user name. AddressData comes from the Database namespace and Actions from the Local namespace,
 * so this object mixes local and server types.
 */
using TheInventoryManager.Domain.Database;
using System.Collections.Generic;
using TheInventoryManager.Domain.Local;


namespace TheInventoryManager.Domain.Server
{
    public class Export
    {
        public ExportLog ExportLog { get; set; }
        public AddressData AddressData { get; set; }
        public PropertyInfo PropertyInfo { get; set; }
        public InvAdditionalQuestion InvAdditionalQuestion { get; set; }
        public List<InvRoom> InvRooms { get; set; }
        public List<InvData> InvDatas { get; set; }
        public List<InspectionItemHeader> InspectionItemHeaders { get; set; }
        public List<InspectionItem> InspectionItems { get; set; }
        public List<SOCdata> SOCdatas { get; set; }
        public List<Signature> Signatures { get; set; }
        public List<Actions> Actions { get; set; }
        public List<IssueDraft> IssueDrafts { get; set; }

        public string ExportInfo { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Creates every nested object and list so none starts null; only ExportInfo and UserName
        /// are left null until set.
        /// </summary>
        public Export()
        {
            this.ExportLog = new ExportLog();
            this.AddressData = new AddressData();
            this.InvAdditionalQuestion = new InvAdditionalQuestion();
            this.PropertyInfo = new PropertyInfo();
            InvRooms = new List<InvRoom>();
            InvDatas = new List<InvData>();
            InspectionItemHeaders = new List<InspectionItemHeader>();
            InspectionItems = new List<InspectionItem>();
            SOCdatas = new List<SOCdata>();
            Signatures = new List<Signature>();
            Actions = new List<Actions>();
            IssueDrafts = new List<IssueDraft>();

        }

    }
}
