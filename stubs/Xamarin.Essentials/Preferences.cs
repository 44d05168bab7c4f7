// Stands in for Xamarin.Essentials Preferences: key/value pairs kept in a JSON file under FileSystem.AppDataDirectory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();

        public static bool ContainsKey(string key) => Load().ContainsKey(key);

        public static void Remove(string key) => Update(d => d.Remove(key));

        public static string Get(string key, string defaultValue) => Load().TryGetValue(key, out var v) ? v : defaultValue;

        public static bool Get(string key, bool defaultValue) => Load().TryGetValue(key, out var v) && bool.TryParse(v, out var b) ? b : defaultValue;

        public static void Set(string key, string value) => Update(d => { if (value == null) d.Remove(key); else d[key] = value; });

        public static void Set(string key, bool value) => Update(d => d[key] = value.ToString(CultureInfo.InvariantCulture));

        internal static string StoreFile(string name) => Path.Combine(FileSystem.AppDataDirectory, name);

        static Dictionary<string, string> Load() => KeyValueFile.Read(StoreFile("preferences.json"), gate);

        static void Update(Action<Dictionary<string, string>> change) => KeyValueFile.Update(StoreFile("preferences.json"), gate, change);
    }

    /// <summary>A string dictionary kept as a JSON file.</summary>
    internal static class KeyValueFile
    {
        public static Dictionary<string, string> Read(string path, object gate)
        {
            lock (gate)
            {
                return File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                    : new Dictionary<string, string>();
            }
        }

        public static void Update(string path, object gate, Action<Dictionary<string, string>> change)
        {
            lock (gate)
            {
                var values = Read(path, gate);
                change(values);
                var temp = path + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(values));
                File.Move(temp, path, true);
            }
        }
    }
}

namespace Xamarin.Essentials.Interfaces
{
    public interface IPreferences
    {
        string Get(string key, string defaultValue);
        bool Get(string key, bool defaultValue);
        void Set(string key, string value);
        void Set(string key, bool value);
        void Remove(string key);
    }
}

namespace Xamarin.Essentials.Implementation
{
    public class PreferencesImplementation : Interfaces.IPreferences
    {
        public string Get(string key, string defaultValue) => Preferences.Get(key, defaultValue);
        public bool Get(string key, bool defaultValue) => Preferences.Get(key, defaultValue);
        public void Set(string key, string value) => Preferences.Set(key, value);
        public void Set(string key, bool value) => Preferences.Set(key, value);
        public void Remove(string key) => Preferences.Remove(key);
    }
}
