// Stand-in for the Android platform (Android.Content.Intent, Android.OS.Bundle, Android.Net.Uri, ClipData): plain data holders.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    [Flags] public enum ActivityFlags { NoHistory = 0x40000000, NewTask = 0x10000000, ClearTop = 0x04000000, ClearWhenTaskReset = 0x00080000, GrantReadUriPermission = 1 }
    public enum IntentUriType { None = 0, Scheme = 1 }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN", ActionView = "android.intent.action.VIEW", ActionEdit = "android.intent.action.EDIT",
            ActionSend = "android.intent.action.SEND", ActionGetContent = "android.intent.action.GET_CONTENT", ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT",
            ActionDial = "android.intent.action.DIAL", ActionCall = "android.intent.action.CALL", ActionSendto = "android.intent.action.SENDTO", ActionInsert = "android.intent.action.INSERT", ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT", CategoryBrowsable = "android.intent.category.BROWSABLE", CategoryLauncher = "android.intent.category.LAUNCHER", CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE", ExtraEmail = "android.intent.extra.EMAIL", ExtraMimeTypes = "android.intent.extra.MIME_TYPES",
            ExtraSubject = "android.intent.extra.SUBJECT", ExtraText = "android.intent.extra.TEXT", ExtraStream = "android.intent.extra.STREAM", ExtraIntent = "android.intent.extra.INTENT", ExtraTitle = "android.intent.extra.TITLE";

        Bundle extras;
        internal Type target;
        internal readonly List<string> categories = new();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { target = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        internal ActivityFlags Flags { get; private set; }
        public ClipData ClipData { get; set; }
        public Intent Selector { get; set; }
        public Bundle Extras => extras == null || extras.IsEmpty ? null : new Bundle(extras);

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent AddCategory(string category) { categories.Add(category); return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        /// <summary>
        /// A non-null component is ignored and only null clears the target class, unlike Android,
        /// where SetComponent makes the intent name that component.
        /// </summary>
        public Intent SetComponent(ComponentName component) { if (component == null) target = null; return this; }

        Bundle X => extras ??= new Bundle();
        public Intent PutExtra(string name, string value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, long value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { X.Put(name, value); return this; }
        public string GetStringExtra(string name) => extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => extras?.GetInt(name, defaultValue) ?? defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => extras?.GetBoolean(name, defaultValue) ?? defaultValue;

        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        /// <summary>
        /// The flags and any "#Intent;" section are ignored, so the whole string becomes the data
        /// of a view intent, unlike Android, which reads action, extras and the like from that
        /// section.
        /// </summary>
        public static Intent ParseUri(string uri, IntentUriType flags) => new Intent(ActionView, Android.Net.Uri.Parse(uri));

        public override string ToString() => $"Intent {{ {(Action != null ? "act=" + Action + " " : "")}{(Data != null ? "dat=" + Data + " " : "")}{(Type != null ? "typ=" + Type + " " : "")}{(target != null ? "cmp=" + target.FullName + " " : "")}}}";
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException { public ActivityNotFoundException() { } public ActivityNotFoundException(string message) : base(message) { } }

    public sealed class ComponentName : Java.Lang.Object { }

    public sealed class ClipData : Java.Lang.Object
    {
        readonly List<Item> items = new();
        public ClipData(string label, Item item) { Label = label; items.Add(item); }
        public string Label { get; }
        public int ItemCount => items.Count;
        public Item GetItemAt(int index) => items[index];
        public static ClipData NewPlainText(string label, string text) => new ClipData(label, new Item(text));
        public sealed class Item : Java.Lang.Object
        {
            public Item(string text) { Text = text; }
            public Item(Android.Net.Uri uri) { Uri = uri; }
            public string Text { get; }
            public Android.Net.Uri Uri { get; }
        }
    }

    public sealed class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get; set; }
    }
}

namespace Android.OS
{
    public interface IParcelable : Android.Runtime.IJavaObject { }

    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> map = new();
        public Bundle() { }
        public Bundle(Bundle b) { foreach (var kv in b.map) map[kv.Key] = kv.Value; }
        internal void Put(string key, object value) => map[key] = value;
        T Get<T>(string key, T def) => map.TryGetValue(key, out var v) && v is T t ? t : def;
        internal bool IsEmpty => map.Count == 0;
        /// <summary>
        /// Gives a snapshot list, so later puts don't show in it, unlike Android's KeySet, which is
        /// a live view of the bundle's map.
        /// </summary>
        public ICollection<string> KeySet() => map.Keys.ToList();
        public void PutString(string key, string value) => map[key] = value;
        public void PutInt(string key, int value) => map[key] = value;
        public void PutBoolean(string key, bool value) => map[key] = value;
        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public bool GetBoolean(string key) => Get(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
        public string[] GetStringArray(string key) => Get<string[]>(key, null);
        public override string ToString() => "Bundle[{" + string.Join(", ", map.Select(kv => kv.Key + "=" + (kv.Value is string[] a ? "[" + string.Join(", ", a) + "]" : kv.Value))) + "}]";
    }
}

namespace Android.Net
{
    /// <summary>Parsed as scheme://authority/path without validation, like android.net.Uri.</summary>
    public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;
        Uri(string s)
        {
            text = s;
            var rest = s.Split('#')[0].Split('?')[0];
            int colon = rest.IndexOf(':'), slash = rest.IndexOf('/');
            if (colon > 0 && (slash < 0 || colon < slash)) { Scheme = rest.Substring(0, colon); rest = rest.Substring(colon + 1); }
            if (rest.StartsWith("//")) { int end = rest.IndexOf('/', 2); EncodedAuthority = end < 0 ? rest.Substring(2) : rest.Substring(2, end - 2); rest = end < 0 ? "" : rest.Substring(end); }
            // An opaque Uri such as mailto:a@b gets the text after the colon as its Path here,
            // where Android gives null for the path of an opaque Uri.
            Path = System.Uri.UnescapeDataString(rest);
        }
        public static Uri Parse(string uriString) => new(uriString ?? throw new ArgumentNullException(nameof(uriString)));
        /// <summary>
        /// EscapeDataString also escapes the characters ! ' ( ) *, which Android's Uri.Encode
        /// leaves as they are, so "a!b" gives "a%21b" here.
        /// </summary>
        public static string Encode(string s) => s == null ? null : System.Uri.EscapeDataString(s);
        /// <summary>
        /// The path is not escaped, so a '?' or '#' in a file name cuts Path short, unlike
        /// Android's FromFile, which encodes the path.
        /// </summary>
        public static Uri FromFile(Java.IO.File file) => new("file://" + file.AbsolutePath);
        internal static Uri ForFile(string authority, string path) => new("content://" + authority + "/_file" + string.Join("/", path.Split('/').Select(System.Uri.EscapeDataString)));
        public string Scheme { get; }
        public string EncodedAuthority { get; }
        public string Path { get; }
        public string Host { get { var a = EncodedAuthority; if (a == null) return null; a = a.Substring(a.IndexOf('@') + 1); int c = a.LastIndexOf(':'); return c >= 0 ? a.Substring(0, c) : a; } }
        public int Port { get { var a = EncodedAuthority; int c = a?.LastIndexOf(':') ?? -1; return c >= 0 && int.TryParse(a.Substring(c + 1), out var p) ? p : -1; } }
        /// <summary>The local file a file:// or stand-in content:// Uri names (null otherwise).</summary>
        internal string LocalPath => Scheme == "file" ? Path : Scheme == "content" && Path.StartsWith("/_file/") ? Path.Substring(6) : null;
        public override string ToString() => text;
    }
}
