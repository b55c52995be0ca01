/*
 * Contract for a service that reads the current culture and sets the locale.
 */
using System.Globalization;

namespace TheInventoryManager.DependencyServices
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
