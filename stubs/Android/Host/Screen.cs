// The host of the Android stand-in: prints what the app shows as plain text (activity, fragments, visible views, dialogs, toasts, notifications, external intents).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Tabs;
using StandIn;

namespace ZalvoTra.Host;

static class Screen
{
    const int MaxText = 300;
    static int toastsShown, intentsShown;
    static readonly HashSet<Notification> notesShown = new(ReferenceEqualityComparer.Instance);

    /// <summary>The current screen as text; consume marks toasts, notifications and external intents as shown.</summary>
    public static string Render(bool consume)
    {
        var sb = new StringBuilder();
        var a = Platform.Current;
        if (a == null) sb.AppendLine("== (no activity: the app has closed)");
        else
        {
            sb.Append("== ").Append(a.GetType().Name);
            if (!string.IsNullOrEmpty(a.Title)) sb.Append(" \"").Append(Clip(a.Title)).Append('"');
            if (a is FragmentActivity fa && fa.SupportFragmentManager.Fragments.Count > 0) sb.Append(" [").Append(Fragments(fa.SupportFragmentManager.Fragments)).Append(']');
            sb.AppendLine();
            if (Platform.Screen is ViewGroup root) foreach (var c in Platform.Children(root)) View(sb, c, 0);
            if (Platform.Menu is IMenu m)
            {
                var items = Enumerable.Range(0, m.Size()).Select(m.GetItem).Where(i => i.IsVisible).Select(i => Platform.IdName(i.ItemId) + (i.ToString() is { Length: > 0 } t ? " \"" + t + "\"" : "") + (i.IsEnabled ? "" : " (disabled)")).ToList();
                if (items.Count > 0) sb.Append("menu: ").AppendLine(string.Join(", ", items));
            }
        }
        foreach (var d in Platform.Dialogs) Dialog(sb, d);

        string[] toasts; lock (Platform.Toasts) toasts = Platform.Toasts.Skip(toastsShown).ToArray();
        foreach (var t in toasts) sb.Append("toast: \"").Append(Clip(t)).AppendLine("\"");
        List<Notification> notes; lock (Platform.Notifications) notes = Platform.Notifications.ToList();
        for (int i = 0; i < notes.Count; i++)
            if (!notesShown.Contains(notes[i])) sb.Append("notification ").Append(i).Append(": \"").Append(Clip(notes[i].Title)).Append("\" ").AppendLine(Clip(notes[i].Text));
        Android.Content.Intent[] intents; lock (Platform.ExternalIntents) intents = Platform.ExternalIntents.Skip(intentsShown).ToArray();
        foreach (var x in intents) sb.Append("external: ").Append(x).AppendLine(x.Extras is { } e ? " " + e : "");
        if (Platform.AwaitingAnswer) sb.AppendLine("(a picker waits for an answer: pick PATH | pick cancel)");
        if (consume) { toastsShown += toasts.Length; intentsShown += intents.Length; foreach (var n in notes) notesShown.Add(n); }
        return sb.ToString();
    }

    static string Fragments(IEnumerable<Fragment> list) => string.Join(", ", list.Select(f =>
    {
        var s = f.GetType().Name + (f.Id != 0 && Platform.IdName(f.Id) is string c ? " in " + c : f is DialogFragment ? " (dialog)" : "");
        var kids = Platform.ChildFragments(f);
        return kids.Count > 0 ? s + " [" + Fragments(kids) + "]" : s;
    }));

    static void Dialog(StringBuilder sb, DialogInfo d)
    {
        sb.Append("-- dialog");
        if (!string.IsNullOrEmpty(d.Title)) sb.Append(" \"").Append(Clip(d.Title)).Append('"');
        sb.AppendLine();
        if (!string.IsNullOrEmpty(d.Message)) sb.Append("  ").AppendLine(Clip(d.Message));
        if (d.Items is string[] items)
            for (int i = 0; i < items.Length; i++)
                sb.Append("  ").Append(d.Checked != null ? (d.Checked[i] ? "[x] " : "[ ] ") : "").Append('#').Append(i).Append(' ').AppendLine(Clip(items[i]));
        if (d.View != null) View(sb, d.View, 1);
        if (d.Buttons.Count > 0)
            sb.Append("  buttons: ").AppendLine(string.Join(" | ", d.Buttons.OrderBy(b => -b.Key).Select(b => (b.Key switch { -1 => "positive", -2 => "negative", _ => "neutral" }) + " \"" + b.Value + "\"")));
    }

    /// <summary>One view and what it shows; containers without an id don't get a line of their own, empty ones nothing.</summary>
    static void View(StringBuilder sb, View v, int depth)
    {
        if (v == null || v.Visibility != ViewStates.Visible) return;
        var name = Platform.IdName(v.Id);
        string Line(string detail) => new string(' ', depth * 2) + (name != null ? name + " " : "") + "[" + v.GetType().Name + "]" + (detail.Length > 0 ? " " + detail : "") + (v.Enabled ? "" : " (disabled)");
        switch (v)
        {
            case Spinner s:
                sb.AppendLine(Line(s.SelectedItemPosition >= 0 ? "#" + s.SelectedItemPosition + " " + Quote(Platform.TextOf(Platform.Children(s).FirstOrDefault())) : "(nothing selected)"));
                Rows(sb, Platform.Rows(s), depth + 1, s.SelectedItemPosition);
                return;
            case AdapterView or RecyclerView:
                var rows = Platform.Rows(v);
                sb.AppendLine(Line(rows.Count + (rows.Count == 1 ? " row" : " rows")));
                Rows(sb, rows, depth + 1, -1);
                return;
            case WebView w:
                sb.AppendLine(Line("url=" + (w.Url ?? "(none)") + (w.Data != null ? " html=" + Quote(Regex.Replace(Regex.Replace(w.Data, "<(script|style)[^>]*>.*?</\\1>|<[^>]+>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "\\s+", " ").Trim()) : "")));
                return;
            case TextView t:
                if (name == null && string.IsNullOrEmpty(t.Text) && string.IsNullOrEmpty(t.Hint)) return;
                var d = (t is CompoundButton cb ? (cb.Checked ? "[x] " : "[ ] ") : "") + Quote(t.Text);
                if (string.IsNullOrEmpty(t.Text) && !string.IsNullOrEmpty(t.Hint)) d += " hint=" + Quote(t.Hint);
                if (!string.IsNullOrEmpty(t.Error)) d += " error=" + Quote(t.Error);
                sb.AppendLine(Line(d));
                return;
            case ImageView i:
                var img = i.Drawable?.ToString() ?? (i.Background is { } bg ? "bg=" + bg : null);
                if (name != null || img != null) sb.AppendLine(Line(img ?? ""));
                return;
            case ProgressBar:
                sb.AppendLine(Line(""));
                return;
            case TabLayout tl:
                var tabs = new List<string>();
                for (int k = 0; tl.GetTabAt(k) is TabLayout.Tab tab; k++) tabs.Add("#" + k + (tab.IsSelected ? "*" : "") + " " + Quote(tab.Text ?? Platform.TextOf(tab.CustomView)));
                sb.AppendLine(Line(string.Join(", ", tabs)));
                return;
            case ViewGroup g:
                var inner = new StringBuilder();
                foreach (var c in Platform.Children(g)) View(inner, c, name != null ? depth + 1 : depth);
                var title = g is AndroidX.AppCompat.Widget.Toolbar tb && !string.IsNullOrEmpty(tb.Title) ? "title=" + Quote(tb.Title) : "";
                if (name != null && (inner.Length > 0 || title.Length > 0)) sb.AppendLine(Line(title));
                sb.Append(inner);
                return;
            default:
                if (name != null) sb.AppendLine(Line(""));
                return;
        }
    }

    static void Rows(StringBuilder sb, IReadOnlyList<View> rows, int depth, int selected)
    {
        for (int i = 0; i < rows.Count; i++)
        {
            var text = Platform.TextOf(rows[i]);
            if (text.Length == 0) text = string.Join(" ", Platform.Walk(rows[i]).Select(x => x.view).OfType<ImageView>().Select(x => x.Drawable?.ToString()).Where(x => x != null));
            sb.Append(' ', depth * 2).Append('#').Append(i).Append(i == selected ? "* " : " ").AppendLine(Clip(text));
        }
    }

    static string Quote(string s) => "\"" + Clip(s) + "\"";
    static string Clip(string s)
    {
        s = (s ?? "").Replace("\r", "").Replace("\n", "\\n");
        return s.Length > MaxText ? s.Substring(0, MaxText) + "…" : s;
    }
}
