// Stand-in for the Android platform (ISharedPreferences, PreferenceManager): one JSON file per name under the data folder's shared_prefs/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StandIn;

namespace Android.Content
{
    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        IDictionary<string, object> All { get; }
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        void Apply();
        ISharedPreferencesEditor Clear();
        bool Commit();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
    }

    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new();
        readonly string file;
        readonly Dictionary<string, JsonElement> map = new();

        SharedPreferences(string name)
        {
            file = Path.Combine(Platform.Dir("shared_prefs"), name + ".json");
            if (File.Exists(file)) foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))) map[kv.Key] = kv.Value;
        }

        internal static ISharedPreferences Get(string name) { lock (open) { if (!open.TryGetValue(name, out var p)) open[name] = p = new SharedPreferences(name); return p; } }
        internal static void Forget() { lock (open) open.Clear(); }

        T Read<T>(string key, T def, Func<JsonElement, T> f) { lock (map) return map.TryGetValue(key, out var e) && e.ValueKind != JsonValueKind.Null ? f(e) : def; }
        public bool Contains(string key) { lock (map) return map.ContainsKey(key); }
        /// <summary>
        /// Each value comes back as its JSON text in a string, unlike Android's All, which gives
        /// typed values such as Boolean and Integer.
        /// </summary>
        public IDictionary<string, object> All { get { lock (map) { var d = new Dictionary<string, object>(); foreach (var kv in map) d[kv.Key] = kv.Value.ToString(); return d; } } }
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue, e => e.GetBoolean());
        public int GetInt(string key, int defValue) => Read(key, defValue, e => e.GetInt32());
        public string GetString(string key, string defValue) => Read(key, defValue, e => e.GetString());
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, JsonElement?> changes = new();
            bool clear;
            public Editor(SharedPreferences p) { prefs = p; }
            ISharedPreferencesEditor Put(string key, object v) { changes[key] = v == null ? null : JsonSerializer.SerializeToElement(v); return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);
            public ISharedPreferencesEditor Clear() { clear = true; return this; }
            /// <summary>
            /// Writes the file at once on the calling thread, where Android's Apply writes in the
            /// background. A failed write throws here instead of Commit returning false.
            /// </summary>
            public void Apply() => Commit();
            public bool Commit()
            {
                lock (prefs.map)
                {
                    if (clear) prefs.map.Clear();
                    foreach (var kv in changes) if (kv.Value == null) prefs.map.Remove(kv.Key); else prefs.map[kv.Key] = kv.Value.Value;
                    Directory.CreateDirectory(Path.GetDirectoryName(prefs.file));
                    File.WriteAllText(prefs.file, JsonSerializer.Serialize(prefs.map, new JsonSerializerOptions { WriteIndented = true }));
                }
                changes.Clear(); clear = false;
                return true;
            }
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) => Android.Content.SharedPreferences.Get(Platform.PackageName + "_preferences");
    }
}
