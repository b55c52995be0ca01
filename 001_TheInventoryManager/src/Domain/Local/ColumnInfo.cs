namespace TheInventoryManager.Domain.Local
{
    public class ColumnInfo
    {
        public int cid { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        /// <summary>
        /// True when the column was declared NOT NULL.
        /// </summary>
        public bool notnull { get; set; }
        public string dflt_value { get; set; }
        public bool pk { get; set; }
    }

}
