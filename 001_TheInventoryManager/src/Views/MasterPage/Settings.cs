/*
 * Stores login details and two flags in the cross-platform settings store from Plugin.Settings.
 * Each value is read with a default and written with add-or-update. Every property goes straight
 * to CrossSettings.Current on each access, so nothing is cached here and any caller sees the
 * latest stored value.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;

namespace TheInventoryManager.Views.MasterPage
{
    public static class Settings
    {
        private const string EmailAddressKey = "email_address_key";
        private const string PasswordKey = "password_key";
        private const string IsCheckedKey = "is_checked_key";
        private const string IsLoginKey = "is_login_key";

        /// <summary>
        /// Both string properties return an empty string when their key has never been written.
        /// </summary>
        private static readonly string SettingsDefault = string.Empty;
        private static readonly bool CheckedDefault = false;
        private static readonly bool LoginDefault = false;

        /// <summary>
        /// Resolved again on every access instead of being kept in a field.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public static string LastUserName
        {
            get
            {
                return AppSettings.GetValueOrDefault(EmailAddressKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(EmailAddressKey, value);
            }
        }

        public static string LastPassword
        {
            get
            {
                return AppSettings.GetValueOrDefault(PasswordKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(PasswordKey, value);
            }
        }

        public static bool IsChecked
        {
            get
            {
                // Convert.ToString returns the same key string, so reads and writes of IsChecked
                // use one key, and an unset value reads false.
                return AppSettings.GetValueOrDefault(Convert.ToString(IsCheckedKey), CheckedDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IsCheckedKey, value);
            }
        }

        public static bool IsLogin
        {
            get
            {
                // Reads false until a value has been written under IsLoginKey.
                return AppSettings.GetValueOrDefault(Convert.ToString(IsLoginKey), LoginDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IsLoginKey, value);
            }
        }
    }
}
