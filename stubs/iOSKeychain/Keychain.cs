// Stands in for the iOS keychain plug-in: key/value strings kept in keychain.json under
// Application.persistentDataPath, read on each call and written on each set.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace FSG.iOSKeychain
{
    public static class Keychain
    {
        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "keychain.json"); }
        }

        private static Dictionary<string, string> Read()
        {
            if (!File.Exists(FilePath))
            {
                return new Dictionary<string, string>();
            }
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath));
        }

        // A missing key gives "", as an empty keychain entry does.
        public static string GetValue(string key)
        {
            string value;
            return Read().TryGetValue(key, out value) ? value : "";
        }

        public static void SetValue(string key, string value)
        {
            Dictionary<string, string> values = Read();
            values[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }
}
