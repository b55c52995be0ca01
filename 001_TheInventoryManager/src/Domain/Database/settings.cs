/*
 * Holds a settings row of three text values, with no primary key declared.
 */
using SQLite;

namespace TheInventoryManager.Domain.Database
{
    public class settings
    {
        public string sName { get; set; }
        public string sValue { get; set; }
        public string Setting { get; set; }
    }
}
