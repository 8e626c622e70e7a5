// Stand-in for Xamarin.Essentials' Preferences: string values kept by key in a JSON file under the
// app's data folder (HostDevice.DataFolder), so they outlive the process.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StandIn.Device;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object fileLock = new object();

        private static string FilePath => Path.Combine(HostDevice.DataFolder, "preferences.json");

        /// <summary>
        /// Only the string overloads exist here; Xamarin.Essentials also has Get and Set for bool,
        /// int, long, double, float and DateTime.
        /// </summary>
        public static string Get(string key, string defaultValue)
        {
            lock (fileLock)
            {
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        public static void Set(string key, string value)
        {
            lock (fileLock)
            {
                var values = Load();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Directory.CreateDirectory(HostDevice.DataFolder);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }

        private static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }
    }
}
