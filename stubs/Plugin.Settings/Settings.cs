// Stand-in for the Xam.Plugins.Settings package: key/values kept in a JSON file per settings file name under CrossSettings.Folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
        public static string Folder { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Settings");
    }

    class SettingsImplementation : ISettings
    {
        static readonly object gate = new object();

        static string FilePath(string fileName) => Path.Combine(CrossSettings.Folder, (fileName ?? "Settings") + ".json");

        static Dictionary<string, string> Read(string fileName)
            => File.Exists(FilePath(fileName)) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath(fileName))) : new Dictionary<string, string>();

        static string Get(string key, string fileName)
        {
            lock (gate) return Read(fileName).TryGetValue(key, out var v) ? v : null;
        }

        static bool Set(string key, string value, string fileName)
        {
            lock (gate)
            {
                var values = Read(fileName);
                values[key] = value;
                Directory.CreateDirectory(CrossSettings.Folder);
                File.WriteAllText(FilePath(fileName), JsonConvert.SerializeObject(values));
                return true;
            }
        }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => Get(key, fileName) ?? defaultValue;
        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) => bool.TryParse(Get(key, fileName), out var b) ? b : defaultValue;
        public bool AddOrUpdateValue(string key, string value, string fileName = null) => Set(key, value, fileName);
        public bool AddOrUpdateValue(string key, bool value, string fileName = null) => Set(key, value.ToString(), fileName);
    }
}

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only string and bool values exist here; the package also has overloads for numbers, dates
    /// and Guids, and Remove, Clear and Contains.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
    }
}
