/*
 * SQLite row for one inventory report's address and job status, keyed by inventory ID, plus
 * computed display strings and selection state for list pages. Dates are stored as strings, and
 * the display getters parse them with Convert.ToDateTime and format them as day/month/year. The
 * [Ignore] members and the PropertyChanged event live only in memory, so a bound list row can
 * refresh its check icon when IsSelect or CheckImage is set.
 */
using SQLite;
using System;
using System.ComponentModel;
using System.Linq;
namespace TheInventoryManager.Domain.Local
{
    public class address : INotifyPropertyChanged
    {
        /// <summary>
        /// Because InventoryID is the primary key, there is one address row per inventory; id is a
        /// separate column that is not a key.
        /// </summary>
        [NotNull,PrimaryKey]
        public int InventoryID { get; set; }

        public int id { get; set; }
        [MaxLength(100)]
        public string Addr1 { get; set; }
        [MaxLength(100)]
        public string Addr2 { get; set; }
        [MaxLength(100)]
        public string TownCity { get; set; }
        [MaxLength(100)]
        public string County { get; set; }
        [MaxLength(100)]
        public string Postcode { get; set; }
        [MaxLength(100)]
        public string TenantName { get; set; }
        [MaxLength(100)]
        public string PreparedBy { get; set; }
        [MaxLength(50)]
        public string JobType { get; set; }
        public string LocalCreatedDateTime { get; set; }
        public bool Exported { get; set; }
        public string ExportedDateTime { get; set; }
        public bool Completed { get; set; }
        public string CompletedDateTime { get; set; }
        public bool Lock { get; set; }
        public bool Invoiced { get; set; }
        public int? origCheckinID { get; set; }
        public string AuditTrail { get; set; }
        public int LocalRecord { get; set; }
        [MaxLength(200)]
        public string Client { get; set; }
        public string ReportTitle { get; set; }
        public string displayLocalCreatedDateTime
        {
            // Null or empty gives an empty string, while a non-empty value that Convert.ToDateTime
            // cannot parse throws FormatException from this getter.
            get { return string.IsNullOrEmpty(LocalCreatedDateTime) ? string.Empty : System.Convert.ToDateTime(LocalCreatedDateTime).ToString("dd/MM/yyyy"); }
        }
        public string displayExportedDateTime
        {
            get { return string.IsNullOrEmpty(ExportedDateTime) ? string.Empty : System.Convert.ToDateTime(ExportedDateTime).ToString("dd/MM/yyyy"); }
        }

        // The list members of the search pages, as on Domain.Server.AddressData; not stored.
        [Ignore]
        public DateTime Latest { get; set; }
        public string displayReportId => Convert.ToString(InventoryID);
        public string displayTitle => Addr1 + " " + TownCity + " " + Postcode;
        public string DisplayReportTitle => string.IsNullOrEmpty(ReportTitle) ? JobType : ReportTitle;
        /// <summary>
        /// Picks the latest stage present: completed first, then exported, else created. For
        /// example, with CompletedDateTime empty and ExportedDateTime set, it yields "Exported: "
        /// plus that date.
        /// </summary>
        public string displayLocalDateTime1 => !string.IsNullOrEmpty(CompletedDateTime) ? "Completed: " + Convert.ToDateTime(CompletedDateTime).ToString("dd/MM/yyyy")
            : !string.IsNullOrEmpty(ExportedDateTime) ? "Exported: " + displayExportedDateTime : "Created: " + displayLocalCreatedDateTime;
        /// <summary>
        /// Null or whitespace parts are skipped so no doubled commas appear; with Addr2 and County
        /// empty, the result is "Addr1, TownCity, Postcode".
        /// </summary>
        public string displayAddress => string.Join(", ", new[] { Addr1, Addr2, TownCity, County, Postcode }.Where(x => !string.IsNullOrWhiteSpace(x)));
        [Ignore]
        public string _CheckImage { get; set; }
        [Ignore]
        public string CheckImage
        {
            get { return _CheckImage; }
            // Raises PropertyChanged so bound views redraw; assigning _CheckImage directly skips
            // the notification.
            set { _CheckImage = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CheckImage")); }
        }
        [Ignore]
        public bool _IsSelect { get; set; }
        [Ignore]
        public bool IsSelect
        {
            get { return _IsSelect; }
            set { _IsSelect = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelect")); }
        }
        public string CheckChangeImage()
        {
            // Only returns the icon file name; a caller must assign it to CheckImage for the view
            // to change.
            return IsSelect ? "icon_CheckAns.png" : "icon_UnCheckAns.png";
        }
        public event PropertyChangedEventHandler PropertyChanged;



    }

}
