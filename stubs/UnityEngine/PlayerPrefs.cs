// Stand-in for UnityEngine (Unity's engine API): PlayerPrefs kept in a JSON file (stand-in-only
// PlayerPrefs.filePath, by default playerprefs.json in Application.persistentDataPath). The file is
// read on first use and written on every Set/Delete and on Save. A key holds one int, float or string.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static string _filePath;
        private static Dictionary<string, object> _values;

        /// <summary>Stand-in-only: the file the prefs live in; setting it reloads from the new file.</summary>
        public static string filePath
        {
            get { return _filePath ?? Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
            set
            {
                _filePath = value;
                _values = null;
            }
        }

        private static Dictionary<string, object> values
        {
            get
            {
                if (_values == null)
                {
                    _values = load(filePath);
                }
                return _values;
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            set(key, value);
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            set(key, value);
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            set(key, value ?? "");
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (values.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }

        public static void Save()
        {
            var path = filePath;
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    writer.WriteStartObject();
                    foreach (var pair in values)
                    {
                        writer.WriteStartObject(pair.Key);
                        if (pair.Value is int)
                        {
                            writer.WriteNumber("int", (int)pair.Value);
                        }
                        else if (pair.Value is float)
                        {
                            writer.WriteString("float", ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            writer.WriteString("string", (string)pair.Value);
                        }
                        writer.WriteEndObject();
                    }
                    writer.WriteEndObject();
                }
                var temp = path + ".tmp";
                File.WriteAllBytes(temp, stream.ToArray());
                File.Move(temp, path, true);
            }
        }

        private static void set(string key, object value)
        {
            values[key] = value;
            Save();
        }

        private static Dictionary<string, object> load(string path)
        {
            var result = new Dictionary<string, object>();
            if (!File.Exists(path))
            {
                return result;
            }
            try
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(path, Encoding.UTF8)))
                {
                    foreach (var entry in doc.RootElement.EnumerateObject())
                    {
                        JsonElement v;
                        if (entry.Value.TryGetProperty("int", out v))
                        {
                            result[entry.Name] = v.GetInt32();
                        }
                        else if (entry.Value.TryGetProperty("float", out v))
                        {
                            result[entry.Name] = float.Parse(v.GetString(), CultureInfo.InvariantCulture);
                        }
                        else if (entry.Value.TryGetProperty("string", out v))
                        {
                            result[entry.Name] = v.GetString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("PlayerPrefs: cannot read " + path + ": " + e.Message);
            }
            return result;
        }
    }
}
