/*
 * Holds one inventory report record for binding in a Xamarin.Forms view. Plain auto-properties
 * carry the stored fields, and read-only properties turn them into label text: a date line, the
 * id, an address title and a report title. Only CheckImage and IsSelect raise PropertyChanged, so
 * only changes to those two refresh a bound view once binding has happened. CheckChangeImage maps
 * IsSelect to an icon file name, which a caller must assign to CheckImage for the view to show it.
 */
using System;
using Xamarin.Forms;
using System.ComponentModel;

namespace TheInventoryManager.Domain.Server
{
    public class AddressData : INotifyPropertyChanged
    {

        public int InventoryId { get; set; }
        public Nullable<int> AccountNo { get; set; }
        /// <summary>
        /// Starts as true, and nothing in this class changes it.
        /// </summary>
        public bool isCheckBoxVisible { get; set; } = true;
        public string Addr1 { get; set; }
        public string Addr2 { get; set; }
        public string TownCity { get; set; }
        public string County { get; set; }
        public string Postcode { get; set; }
        public string TenantName { get; set; }
        public string PreparedBy { get; set; }
        public string JobType { get; set; }
        public Nullable<DateTime> LocalCreatedDateTime { get; set; }
        public bool Exported { get; set; }
        public Nullable<DateTime> ExportedDateTime { get; set; }
        public bool Completed { get; set; }
        public Nullable<DateTime> CompletedDateTime { get; set; }
        public bool Lock { get; set; }
        public bool Invoiced { get; set; }
        public Nullable<int> CustomTemplateIDBegining { get; set; }
        public Nullable<int> CustomTemplateIDEnd { get; set; }
        public Nullable<int> OrigCheckinId { get; set; }
        public string AuditTrail { get; set; }
        public string Client { get; set; }
        public string ReportTitle { get; set; }
        public DateTime Latest { get; set; }


        /// <summary>
        /// A missing created date gives empty text even when the record is completed. A completed
        /// record shows its completion date, or empty text if that date is missing. Any other
        /// record shows its created date. Dates use a two-digit day, the short month name and a
        /// two-digit year.
        /// </summary>
        public string displayLocalDateTime
        {
            get
            {
                if (LocalCreatedDateTime.HasValue == false)
                {
                    return String.Empty;
                }
                else
                {
                    if (Completed)
                    {
                        if (CompletedDateTime.HasValue)
                            return "Completed: " + CompletedDateTime.Value.ToString("dd/MMM/yy");
                        else
                            return String.Empty;
                    }
                    else return "Created: " + ((LocalCreatedDateTime.HasValue) ? LocalCreatedDateTime.Value.ToString("dd/MMM/yy") : string.Empty);
                }
            }
        }
        /// <summary>
        /// Uses the first date that is set, in the order completed, exported, created. With all
        /// three null, the text is "Created: " with no date.
        /// </summary>
        public string displayLocalDateTime1
        {
            get
            {
                if (CompletedDateTime.HasValue)
                    return "Completed: " + CompletedDateTime.Value.ToString("dd/MM/yyyy");
                else if (ExportedDateTime.HasValue)
                    return "Exported: " + ExportedDateTime.Value.ToString("dd/MM/yyyy");
                else
                    return "Created: " + ((LocalCreatedDateTime.HasValue) ? LocalCreatedDateTime.Value.ToString("dd/MM/yyyy") : string.Empty);
            }
        }
        public string displayReportId
        {
            get
            {
                // Convert.ToString gives the plain decimal digits of the id, so an id of 0 shows
                // as "0".
                return Convert.ToString(InventoryId);
            }
        }
        /// <summary>
        /// This getter changes the stored fields before it joins them. An Addr1 of 120 characters
        /// is cut to 50 and stays cut, so later reads and any saved data see the shorter value.
        /// TownCity and Postcode over 50 characters are cut to 30. A null field adds nothing, but
        /// its separating spaces remain.
        /// </summary>
        public string displayTitle
        {
            get
            {
                if (!String.IsNullOrWhiteSpace(Addr1))
                    if (Addr1.Length > 100)
                        Addr1 = Addr1.Substring(0, 50);
                if (!String.IsNullOrWhiteSpace(TownCity))
                    if (TownCity.Length > 50)
                        TownCity = TownCity.Substring(0, 30);
                if (!String.IsNullOrWhiteSpace(Postcode))
                    if (Postcode.Length > 50)
                        Postcode = Postcode.Substring(0, 30);
                return (Addr1 + " " + TownCity + " " + Postcode);
            }
        }
        /// <summary>
        /// Writing this public backing value directly skips the change notification that the
        /// CheckImage setter raises.
        /// </summary>
        public string _CheckImage { get; set; }
        public string CheckImage
        {
            get
            {
                return _CheckImage;
            }
            set
            {
                _CheckImage = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CheckImage"));
            }
        }
        /// <summary>
        /// Writing this directly also skips the notification, so a bound view keeps showing the old
        /// selection.
        /// </summary>
        public bool _IsSelect { get; set; }
        public bool IsSelect
        {
            get
            {
                return _IsSelect;
            }
            set
            {
                _IsSelect = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelect"));
            }
        }
        /// <summary>
        /// Only returns a file name and does not set CheckImage, so this call alone raises no
        /// PropertyChanged.
        /// </summary>
        public string CheckChangeImage()
        {
            if (IsSelect)
            {
                return "icon_Checked.png";
            }
            else
            {
                return "icon_UnChecked.png";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayReportTitle
        {
            get
            {
                // A title made only of whitespace is not empty, so it is returned as it is instead
                // of falling back to JobType.
                if (!string.IsNullOrEmpty(ReportTitle))
                {
                    return ReportTitle;
                }
                else
                {
                    return JobType;
                }
            }
        }
    }
}
