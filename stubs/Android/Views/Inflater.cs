// Stand-in for the Android platform (LayoutInflater, MenuInflater, IMenu, IMenuItem): builds view trees and menus from the app's layout/ and menu/ XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views.InputMethods;
using Android.Widget;
using StandIn;

namespace Android.Views;

public class LayoutInflater : Java.Lang.Object
{
    static readonly Dictionary<string, Type> byName = new(StringComparer.OrdinalIgnoreCase);
    readonly Context context;
    LayoutInflater(Context context) { this.context = context; }

    public static LayoutInflater From(Context context) => new(context);
    public static LayoutInflater FromContext(Context context) => new(context);
    public Context Context => context;

    public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
    public View Inflate(int resource, ViewGroup root, bool attachToRoot)
    {
        View view;
        var xml = ResTable.Xml(resource);
        if (xml == null)
        {
            view = Builtin(resource) ?? throw new Android.Content.Res.Resources.NotFoundException($"Layout resource ID #0x{resource:x} ({ResTable.Name(resource)}) has no XML file");
        }
        else if (xml.Name.LocalName == "merge")
        {
            if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
            Children(xml, root);
            return root;
        }
        else view = Create(xml, root);
        if (root != null && attachToRoot) { root.AddView(view); return root; }
        return view;
    }

    View Create(XElement e, ViewGroup parent)
    {
        if (e.Name.LocalName == "include")
        {
            var inc = ResTable.Xml(ResTable.Ref((string)e.Attribute("layout")));
            // An include whose layout cannot be found gives an empty View here, unlike Android,
            // which throws.
            if (inc == null) return new View(context);
            if (inc.Name.LocalName == "merge") { Children(inc, parent); return null; }
            var v = Create(inc, parent);
            Apply(v, e);
            return v;
        }
        // Views are built with an empty attribute set, so a custom view's constructor reads no XML
        // attributes, unlike Android, which passes that element's attributes; only what Apply sets
        // reaches the view.
        var attrs = new AttributeSet();
        var view = Instantiate(e.Name.LocalName == "view" ? (string)e.Attribute("class") : e.Name.LocalName, attrs);
        Apply(view, e);
        if (view is ViewGroup g) Children(e, g);
        view.OnFinishInflate();
        return view;
    }

    void Children(XElement e, ViewGroup g)
    {
        foreach (var c in e.Elements())
        {
            // A requestFocus element is dropped without giving focus to its parent, unlike
            // Android, which requests focus for that view.
            if (c.Name.LocalName == "requestFocus") continue;
            var v = Create(c, g);
            if (v != null && v.parent == null) g.AddView(v);
        }
    }

    View Instantiate(string tag, IAttributeSet attrs)
    {
        var type = Resolve(tag);
        // An unknown tag becomes a FrameLayout with a warning in this stub, unlike Android, which
        // fails with an InflateException.
        if (type == null) { Platform.Log?.WriteLine($"W/LayoutInflater: unknown view class <{tag}>, using FrameLayout"); return new FrameLayout(context, attrs); }
        var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
        try { return ctor != null ? (View)ctor.Invoke(new object[] { context, attrs }) : (View)Activator.CreateInstance(type, context); }
        catch (TargetInvocationException ex) { throw new InflateException($"Error inflating class {tag}", ex.InnerException); }
    }

    internal static Type Resolve(string tag)
    {
        lock (byName)
        {
            if (byName.TryGetValue(tag, out var t)) return t;
            // "com.google.android.material.x.Y" is Xamarin's Google.Android.Material.X.Y, so the name without "com." is tried first.
            string[] names = tag.Contains('.') ? new[] { tag.StartsWith("com.") ? tag.Substring(4) : tag, tag } : new[] { "Android.Widget." + tag, "Android.Views." + tag, "Android.Webkit." + tag };
            var views = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(x => x != null).ToArray(); } })
                .Where(x => typeof(View).IsAssignableFrom(x) && !x.IsAbstract).ToList();
            t = names.Select(n => views.FirstOrDefault(x => string.Equals(x.FullName, n, StringComparison.OrdinalIgnoreCase))).FirstOrDefault(x => x != null);
            if (t != null) byName[tag] = t;
            return t;
        }
    }

    /// <summary>The attributes the stand-in reads: id, text, hint, imeOptions, visibility, src, background, checked, enabled, orientation.</summary>
    static void Apply(View v, XElement e)
    {
        string A(string n) => (string)e.Attribute(ResTable.A + n);
        if (A("id") is string id) v.Id = ResTable.Ref(id);
        if (A("visibility") is string vis) v.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
        if (A("enabled") is string en) v.Enabled = en != "false";
        if (A("background") is string bg && bg.StartsWith("@")) v.Background = Android.Graphics.Drawables.Drawable.FromResource(ResTable.Ref(bg));
        if (v is TextView tv)
        {
            if (A("text") is string text) tv.SetTextQuiet(ResTable.Text(text));
            if (A("hint") is string hint) tv.Hint = ResTable.Text(hint);
            if (A("imeOptions") is string ime) tv.ImeOptions = ime switch { "actionSearch" => ImeAction.Search, "actionGo" => ImeAction.Go, "actionSend" => ImeAction.Send, "actionNext" => ImeAction.Next, _ => ImeAction.Done };
        }
        if (v is Google.Android.Material.Tabs.TabItem ti && A("text") is string tabText) ti.Text = ResTable.Text(tabText);
        if (v is CompoundButton cb && A("checked") == "true") cb.Checked = true;
        if (v is ImageView iv && A("src") is string src && src.StartsWith("@")) iv.SetImageResource(ResTable.Ref(src));
        if (v is LinearLayout ll && A("orientation") == "vertical") ll.Orientation = Orientation.Vertical;
    }

    /// <summary>The framework layouts the app names (android.R.layout.*).</summary>
    View Builtin(int resource)
    {
        TextView Text(int id) => new TextView(context) { Id = id };
        switch (resource)
        {
            case Android.Resource.Layout.SimpleListItem1:
            case Android.Resource.Layout.SimpleSpinnerItem:
            case Android.Resource.Layout.SimpleSpinnerDropDownItem: return Text(Android.Resource.Id.Text1);
            case Android.Resource.Layout.SimpleListItemSingleChoice:
            case Android.Resource.Layout.SelectDialogSingleChoice: return new CheckedTextView(context) { Id = Android.Resource.Id.Text1 };
            case Android.Resource.Layout.SimpleListItem2: var l = new LinearLayout(context) { Orientation = Orientation.Vertical }; l.AddView(Text(Android.Resource.Id.Text1)); l.AddView(Text(Android.Resource.Id.Text2)); return l;
            default: return null;
        }
    }

    sealed class AttributeSet : Java.Lang.Object, IAttributeSet { }
}

public class InflateException : Android.Util.AndroidRuntimeException
{
    public InflateException(string message) : base(message) { }
    /// <summary>
    /// The inner exception is folded into the message text and not kept as the cause, unlike
    /// Android's InflateException(String, Throwable).
    /// </summary>
    public InflateException(string message, Exception inner) : base(message + ": " + inner?.Message) { }
}

public interface IMenu : IJavaObject
{
    IMenuItem FindItem(int id);
    IMenuItem GetItem(int index);
    int Size();
}

public interface IMenuItem : IJavaObject
{
    View ActionView { get; }
    int ItemId { get; }
    bool IsVisible { get; }
    bool IsEnabled { get; }
    IMenuItem SetVisible(bool visible);
}

internal sealed class Menu : Java.Lang.Object, IMenu
{
    internal readonly List<MenuItem> items = new();
    readonly Context context;
    public Menu(Context context) { this.context = context; }
    internal MenuItem Add(int itemId, string title) { var i = new MenuItem(context, itemId) { title = title }; items.Add(i); return i; }
    public IMenuItem FindItem(int id) => items.FirstOrDefault(i => i.ItemId == id);
    public IMenuItem GetItem(int index) => items[index];
    public int Size() => items.Count;
}

internal sealed class MenuItem : Java.Lang.Object, IMenuItem
{
    readonly Context context;
    internal string title; bool visible = true, enabled = true;
    public MenuItem(Context context, int id) { this.context = context; ItemId = id; }
    public View ActionView { get; private set; }
    public int ItemId { get; }
    public bool IsVisible => visible;
    public bool IsEnabled => enabled;
    internal void SetActionView(int resId) => ActionView = LayoutInflater.From(context).Inflate(resId, null);
    internal void SetEnabled(bool e) => enabled = e;
    public IMenuItem SetVisible(bool v) { visible = v; return this; }
    public override string ToString() => title;
}

public class MenuInflater : Java.Lang.Object
{
    readonly Context context;
    public MenuInflater(Context context) { this.context = context; }
    /// <summary>Adds every &lt;item&gt; of menu/NAME.xml (groups and sub-menus flattened).</summary>
    public void Inflate(int menuRes, IMenu menu)
    {
        var xml = ResTable.Xml(menuRes) ?? throw new Android.Content.Res.Resources.NotFoundException($"Menu resource ID #0x{menuRes:x} has no XML file");
        foreach (var e in xml.Descendants("item"))
        {
            string A(string n) => (string)e.Attribute(ResTable.A + n) ?? e.Attributes().FirstOrDefault(a => a.Name.LocalName == n)?.Value;
            // Items are appended in file order, and orderInCategory and menuCategory are ignored,
            // unlike Android, which sorts menu items by them.
            var item = ((Menu)menu).Add(ResTable.Ref(A("id")), ResTable.Text(A("title")));
            if (A("visible") == "false") item.SetVisible(false);
            if (A("enabled") == "false") item.SetEnabled(false);
            if (A("actionLayout") is string al) item.SetActionView(ResTable.Ref(al));
        }
    }
}
