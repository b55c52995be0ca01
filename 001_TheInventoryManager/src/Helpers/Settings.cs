/*
 * Keeps one string setting in the device settings store through the settings plugin, read under a
 * fixed key and empty when never written.
 */
namespace TheInventoryManager.Helpers
{
    using System.Collections.Generic;
    using Plugin.Settings;
    using Plugin.Settings.Abstractions;

    public static class Settings
    {
        #region Setting Constants

        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = string.Empty;

        #endregion


        private static ISettings AppSettings
        {
            get => CrossSettings.Current;
        }



        public static string GeneralSettings
        {
            get => AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            // Writing replaces any earlier value under the same key.
            set => AppSettings.AddOrUpdateValue(SettingsKey, value);
        }
    }
}
