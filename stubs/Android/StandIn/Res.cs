// Stand-in for the Android platform (resource lookup): finds the app's generated Resource class and reads Resources/ and the manifest,
// packed into the app's assembly as embedded resources ("Resources/layout/x.xml", "Properties/AndroidManifest.xml"), as an APK packs them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace StandIn;

/// <summary>Id tables from the assembly marked [ResourceDesigner(IsApplication=true)]; values/ XML (values-LANG[-rREGION]/ for the
/// configuration's locale first, as Android resolves them); layout, menu, drawable files.</summary>
internal static class ResTable
{
    internal static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
    static readonly Dictionary<string, string> kinds = new() { ["Animation"] = "anim", ["Animator"] = "animator", ["Array"] = "array", ["Attribute"] = "attr", ["Boolean"] = "bool", ["Color"] = "color", ["Dimension"] = "dimen", ["Drawable"] = "drawable", ["Font"] = "font", ["Id"] = "id", ["Integer"] = "integer", ["Layout"] = "layout", ["Menu"] = "menu", ["Mipmap"] = "mipmap", ["Plurals"] = "plurals", ["Raw"] = "raw", ["String"] = "string", ["Style"] = "style", ["Xml"] = "xml" };
    static readonly Dictionary<int, (string kind, string name)> byId = new();
    static readonly Dictionary<string, int> byName = new();
    static readonly Dictionary<string, string> values = new();
    static readonly Dictionary<string, string[]> arrays = new();
    /// <summary>Strings and arrays of the locale folders, by folder ("values-en") and then "kind/name".</summary>
    static readonly Dictionary<string, Dictionary<string, object>> localized = new();
    /// <summary>Values the host puts over the app's own (a run-time resource overlay), by "kind/name".</summary>
    internal static readonly Dictionary<string, string> overlay = new();
    static Assembly app;

    internal static Assembly App
    {
        get
        {
            if (app == null)
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                    if (asm.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>() is { IsApplication: true }) { Load(asm); break; }
            return app;
        }
        set { if (value != app) Load(value); }
    }

    /// <summary>A packed resource file of the app, by its path in the project (null when it is not packed).</summary>
    static XElement Packed(string path) { var s = App?.GetManifestResourceStream(path); return s == null ? null : XDocument.Load(s).Root; }

    static void Load(Assembly asm)
    {
        app = asm; byId.Clear(); byName.Clear(); values.Clear(); arrays.Clear(); localized.Clear();
        Reflect(typeof(Android.Resource), "android:");
        var attr = asm.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
        var root = attr == null ? null : asm.GetType(attr.FullName);
        if (root != null) Reflect(root, "");
        foreach (var file in asm.GetManifestResourceNames().Where(f => f.StartsWith("Resources/values") && f.EndsWith(".xml")).OrderBy(f => f, StringComparer.Ordinal))
                foreach (var e in XDocument.Load(asm.GetManifestResourceStream(file)).Root.Elements())
                {
                    string name = (string)e.Attribute("name"), kind = e.Name.LocalName, folder = file.Split('/')[1];
                    if (name == null) continue;
                    if (kind == "item") kind = (string)e.Attribute("type") ?? "";
                    if (folder != "values")
                    {
                        if (!localized.TryGetValue(folder, out var l)) localized[folder] = l = new();
                        // Only string and array entries of the qualified folders are kept, and
                        // only locale folders are ever looked up, so dimensions, colors or
                        // integers in folders such as values-fr stay unused; Android picks every
                        // kind of value by its configuration qualifiers.
                        if (kind == "string") l["string/" + name] = Unescape(Inner(e));
                        else if (kind.EndsWith("array")) l["array/" + name] = e.Elements("item").Select(i => Unescape(Inner(i))).ToArray();
                    }
                    else if (kind.EndsWith("array")) arrays[name] = e.Elements("item").Select(i => Unescape(Inner(i))).ToArray();
                    else if (kind != "style" && kind != "declare-styleable" && kind != "public") values[(kind == "string" ? "string" : kind) + "/" + name] = kind == "string" ? Unescape(Inner(e)) : e.Value.Trim();
                }
    }

    static void Reflect(Type root, string prefix)
    {
        foreach (var nested in root.GetNestedTypes())
        {
            if (!kinds.TryGetValue(nested.Name, out var kind)) continue;
            for (var t = nested; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
                    if (f.FieldType == typeof(int))
                    {
                        int v = (int)f.GetValue(null);
                        string name = prefix == "" ? f.Name : Android.Resource.JavaName(f.Name);
                        byId.TryAdd(v, (prefix + kind, name));
                        byName.TryAdd(prefix + kind + "/" + name, v);
                    }
        }
    }

    static string Inner(XElement e) => string.Concat(e.Nodes().Select(n => n is XElement x ? Inner(x) : n is XText t ? t.Value : ""));

    internal static string Unescape(string s)
    {
        s = s.Trim();
        if (s.Length >= 2 && s[0] == '"' && s[^1] == '"') s = s.Substring(1, s.Length - 2);
        var sb = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
            char c = s[++i];
            sb.Append(c switch { 'n' => '\n', 't' => '\t', _ => c });
        }
        return sb.ToString();
    }

    internal static (string kind, string name) Entry(int id) { _ = App; return byId.TryGetValue(id, out var e) ? e : (null, null); }
    internal static string Name(int id) => Entry(id).name;
    internal static string Kind(int id) => Entry(id).kind;
    internal static int Id(string kind, string name) { _ = App; return byName.TryGetValue(kind + "/" + name, out var v) || byName.TryGetValue(kind + "/" + name.Replace('.', '_'), out v) ? v : 0; }

    /// <summary>"@+id/x", "@string/x", "@android:id/x" → id (0 when unknown).</summary>
    internal static int Ref(string reference)
    {
        if (string.IsNullOrEmpty(reference) || (reference[0] != '@' && reference[0] != '?')) return 0;
        var r = reference.Substring(reference.StartsWith("@+") ? 2 : 1);
        string prefix = "";
        if (r.StartsWith("android:")) { prefix = "android:"; r = r.Substring(8); }
        int slash = r.IndexOf('/');
        return slash < 0 ? 0 : Id(prefix + r.Substring(0, slash), r.Substring(slash + 1));
    }

    static string Value(string kind, int id)
    {
        var (k, n) = Entry(id);
        if (n == null || k != kind) throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x}");
        if (overlay.TryGetValue(kind + "/" + n, out var v)) return v;
        return Localized(kind + "/" + n) as string ?? (values.TryGetValue(kind + "/" + n, out v) ? v : null);
    }

    /// <summary>The entry in the first locale folder that has it: values-LANG-rREGION, then values-LANG (Hebrew is "iw" there).</summary>
    static object Localized(string key)
    {
        var locale = Android.Content.Res.Resources.App.Configuration.Locale;
        string lang = locale.Language == "he" ? "iw" : locale.Language;
        foreach (var folder in new[] { $"values-{lang}-r{locale.Country}", "values-" + lang })
            if (localized.TryGetValue(folder, out var l) && l.TryGetValue(key, out var v)) return v;
        return null;
    }

    internal static string String(int id) => Value("string", id) ?? throw new Android.Content.Res.Resources.NotFoundException($"String resource ID #0x{id:x}");
    internal static string[] StringArray(int id) { var (k, n) = Entry(id); return n != null && (Localized("array/" + n) as string[] ?? (arrays.TryGetValue(n, out var a) ? a : null)) is string[] items ? items.Select(Text).ToArray() : throw new Android.Content.Res.Resources.NotFoundException($"Array resource ID #0x{id:x}"); }

    /// <summary>Literal text, or a "@string/x" reference resolved.</summary>
    internal static string Text(string s) => s != null && s.StartsWith("@string/") ? String(Ref(s)) : s != null && s.StartsWith("@") ? s : s == null ? null : Unescape(s);

    internal static int Color(int id)
    {
        // Every framework color other than transparent reads as opaque black in this stub, unlike
        // Android, which returns each framework color's own value (android:color/white gives
        // white, for instance).
        if (Kind(id) == "android:color") return id == Android.Resource.Color.Transparent ? 0 : unchecked((int)0xFF000000);
        return ParseColor(Value("color", id) ?? throw new Android.Content.Res.Resources.NotFoundException($"Color resource ID #0x{id:x}"));
    }

    internal static int ParseColor(string s)
    {
        s = s.Trim();
        if (s.StartsWith("@")) return Color(Ref(s));
        if (!s.StartsWith("#")) throw new ArgumentException("Unknown color " + s);
        var h = s.Substring(1);
        if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
        if (h.Length == 6) h = "FF" + h;
        if (h.Length != 8) throw new ArgumentException("Unknown color " + s);
        return unchecked((int)Convert.ToUInt32(h, 16));
    }


    /// <summary>The XML file of a layout, menu, anim or drawable resource (null when the file is missing).</summary>
    internal static XElement Xml(int id)
    {
        var (k, n) = Entry(id);
        // Framework layouts, menus and drawables have no XML here and give null, where Android
        // would load the platform's own files.
        if (n == null || k.StartsWith("android:")) return null;
        var dir = k == "anim" ? "anim" : k;
        return Packed("Resources/" + dir + "/" + n + ".xml");
    }

    internal static XElement Manifest
    {
        get { return Packed("Properties/AndroidManifest.xml"); }
    }
}
