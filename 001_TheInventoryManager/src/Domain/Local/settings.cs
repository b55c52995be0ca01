/*
 * Name/value setting row with an extra Setting text field and no declared key.
 */
using SQLite;

namespace TheInventoryManager.Domain.Local
{
public    class settings
    {
        public string sName { get; set; }
        public string sValue { get; set; }

        public string Setting { get; set; }
     }
}
