using SQLite;

namespace TheInventoryManager.Domain.Local
{
    public class InspectionItemHeader
    {
        /// <summary>
        /// Inspection Item Header
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int InspectionItemHeaderID { get; set; }


        [NotNull]
        public int ReportID { get; set; }


        /// <summary>
        /// Declared nullable but marked NotNull, so inserting with a null ItemID fails the NOT NULL
        /// constraint.
        /// </summary>
        [NotNull]
        public int? ItemID { get; set; }


        [NotNull]
        public int InspectionCategoryID { get; set; }


        public string ItemName { get; set; }


        [NotNull]
        public int ItemPosition { get; set; }


        /// <summary>
        /// Same nullable-with-NotNull pairing as ItemID; a null value is rejected on insert.
        /// </summary>
        [NotNull]
        public int? FieldCount { get; set; }


        [NotNull]
        public int TemplateTypeNumber { get; set; }


        public string InspectionCategoryName { get; set; }


        /// <summary>
        /// Nullable type but NOT NULL column, so a section position must always be set before
        /// saving.
        /// </summary>
        [NotNull]
        public int? InspectionSectionPosition { get; set; }


        public string SubText { get; set; }

        // Screen-only members of the report screen's item list; not stored.
        [Ignore]
        public bool _IsSelect { get; set; }
        [Ignore]
        public string _CheckImage { get; set; }
        // What the item rows show (report screen, FHH and HHSRS lists): the sub text, the item's
        // first answer (DisplayComment, filled by the page that loads the rows) and whether it has one.
        [Ignore]
        public string DisplaySubText => SubText;
        [Ignore]
        public bool isSubText => !string.IsNullOrEmpty(SubText);
        [Ignore]
        public string DisplayComment { get; set; }
        [Ignore]
        public bool isComment => !string.IsNullOrEmpty(DisplayComment);
        [Ignore]
        public string DisplayFitnessAnsImage => isComment ? "icon_CheckAns.png" : "icon_UnCheckAns.png";
        [Ignore]
        public string DisplayHHSRSAnsImage => DisplayFitnessAnsImage;
        public string CheckChangeImage()
        {
            return _IsSelect ? "icon_CheckSquare.png" : "icon_UnCheckSquare.png";
        }
    }
}
