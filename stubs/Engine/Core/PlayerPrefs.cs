// Stand-in for UnityEngine.PlayerPrefs (Unity engine): key/value store kept in prefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public sealed class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_File;

        static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "prefs.json");
                if (s_Values != null && file == s_File) return s_Values;
                s_File = file;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(file))
                {
                    try
                    {
                        foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
                        {
                            if (p.Value.Type == JTokenType.Integer) s_Values[p.Name] = (int)p.Value;
                            else if (p.Value.Type == JTokenType.Float) s_Values[p.Name] = (float)p.Value;
                            else if (p.Value.Type == JTokenType.String) s_Values[p.Name] = (string)p.Value;
                        }
                    }
                    catch (Exception e) { Debug.LogWarning("prefs.json unreadable: " + e.Message); }
                }
                return s_Values;
            }
        }

        internal static void Reset() { s_Values = null; s_File = null; }

        /// <summary>
        /// Every change (set, DeleteKey, DeleteAll) writes prefs.json at once, whereas Unity keeps
        /// changes in memory and writes them on Save or when the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T t ? t : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            var o = new JObject();
            foreach (var kv in Values)
            {
                if (kv.Value is float f) o[kv.Key] = new JValue((double)f);
                else o[kv.Key] = JToken.FromObject(kv.Value);
            }
            File.WriteAllText(s_File, o.ToString(Formatting.Indented));
        }
    }
}
