// The host of the Android stand-in: starts the app as Android does, then takes actions from a script or standard input and prints each screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Views;
using StandIn;

namespace ZalvoTra.Host;

static class Program
{
    const string Usage = "usage: ZalvoTra.Host [--data DIR] [--package NAME] [--server URL] [--url APPLINK] [--offline] [SCRIPT]";
    static readonly string[] ServerSettings = { "url_base_api", "url_fenbetor_cloud", "url_sn4", "url_sn4_actividades_escolares", "url_google_places" };
    static TextWriter output;
    static string lastScreen = "";
    static bool interactive;

    /// <summary>An action the host can't carry out (unknown view, no dialog …): the script fails.</summary>
    sealed class ActionFailed : Exception { public ActionFailed(string message) : base(message) { } }

    static void Main(string[] args)
    {
        int code = Run(args);
        output.Flush();
        Environment.Exit(code);
    }

    static int Run(string[] args)
    {
        // Host output goes straight to standard output, because Console.Out is redirected to the
        // log further down.
        output = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
        string data = "zalvotra-data", package = null, server = null, url = null, script = null;
        bool offline = false;
        for (int i = 0; i < args.Length; i++)
        {
            // Consumes the next argument by advancing i; a flag at the end throws, which gives the
            // usage text and exit code 64.
            string Value() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
            try
            {
                switch (args[i])
                {
                    case "--data": data = Value(); break;
                    case "--package": package = Value(); break;
                    case "--server": server = Value(); break;
                    case "--url": url = Value(); break;
                    case "--offline": offline = true; break;
                    case "-h" or "--help": output.WriteLine(Usage); return 0;
                    default:
                        // Only one script is taken; a second plain argument is an error.
                        if (args[i].StartsWith("--") || script != null) throw new ArgumentException("unknown argument " + args[i]);
                        script = args[i]; break;
                }
            }
            catch (ArgumentException e) { output.WriteLine(e.Message); output.WriteLine(Usage); return 64; }
        }
        // Exit codes: 64 for bad usage, 1 for a failed action or launch, 2 for an exception from
        // the app.
        if (script != null && !File.Exists(script)) { output.WriteLine("no such script: " + script); return 64; }
        Uri serverUri = null;
        if (server != null && (!Uri.TryCreate(server, UriKind.Absolute, out serverUri) || serverUri.Scheme is not ("http" or "https"))) { output.WriteLine("--server needs an http(s) URL: " + server); return 64; }

        // The app's folder: its Personal folder (SQLite, Realm), preferences and files; set before any app code runs.
        data = Path.GetFullPath(data);
        Directory.CreateDirectory(data);
        // On Unix, .NET derives the special folders from these variables, so the app's folders
        // land in the data folder.
        Environment.SetEnvironmentVariable("HOME", data);
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", data);
        Platform.DataDir = data;
        Platform.PackageNameOverride = package;

        // What the app writes to the console or Android's log goes to a log file, as logcat would hold it.
        var logFile = Path.Combine(data, "standin", "logcat.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(logFile));
        // Synchronized because app threads log concurrently; append keeps the log of earlier runs.
        var log = TextWriter.Synchronized(new StreamWriter(logFile, append: true) { AutoFlush = true });
        log.WriteLine($"---- {DateTime.Now:yyyy-MM-dd HH:mm:ss} host start");
        Console.SetOut(log); Console.SetError(log);
        Platform.Log = log;
        // A crash on a background thread ends the run with 2, as one on the main thread does
        // below.
        AppDomain.CurrentDomain.UnhandledException += (_, e) =>
        {
            output.WriteLine("!! unhandled app exception on a background thread:");
            output.WriteLine(e.ExceptionObject);
            Environment.Exit(2);
        };

        try
        {
            var app = Assembly.Load("ZalvoTra.AndroidPlatform");
            if (serverUri != null)
                foreach (var name in ServerSettings)
                    if (Platform.StringResource(name) is string value && Uri.TryCreate(value, UriKind.Absolute, out var old))
                        Platform.OverrideString(name, serverUri.GetLeftPart(UriPartial.Authority) + old.PathAndQuery);
            // Set before launch so the first requests already see the network as down.
            if (offline) SetOffline(true);
            try { Platform.Launch(app, url); }
            catch (Android.Content.ActivityNotFoundException e) { output.WriteLine("!! " + e.Message); return 1; }
            Idle.Settle();
            Show();

            // Prompts only at a terminal without a script. Otherwise each action is echoed, so the
            // output reads as a transcript.
            interactive = script == null && !Console.IsInputRedirected;
            var input = script != null ? new StreamReader(script) : new StreamReader(Console.OpenStandardInput());
            while (true)
            {
                if (interactive) output.Write("> ");
                var line = input.ReadLine();
                if (line == null) break;
                line = line.Trim();
                // Blank lines and lines starting with # are skipped.
                if (line.Length == 0 || line.StartsWith('#')) continue;
                if (!interactive) output.WriteLine("> " + line);
                try
                {
                    if (!Do(line)) break;
                }
                catch (ActionFailed e)
                {
                    output.WriteLine("!! " + e.Message);
                    // A script stops at the first failed action; an interactive session goes on.
                    if (!interactive) return 1;
                }
            }
            return 0;
        }
        catch (Exception e)
        {
            while (e is TargetInvocationException { InnerException: not null } t) e = t.InnerException;
            output.WriteLine("!! unhandled app exception:");
            output.WriteLine(e);
            return 2;
        }
    }

    /// <summary>Runs one action, lets the app settle and prints the screen; false on quit.</summary>
    static bool Do(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string Arg(int n) => words.Length > n ? words[n] : throw new ActionFailed($"{words[0]}: missing argument");
        // The text after the first n words, with its inner spacing kept. For example, Rest(1) of
        // tap "Send now" is "Send now" with the quotes.
        string Rest(int n)
        {
            int p = 0;
            for (int k = 0; k < n; k++) { while (p < line.Length && line[p] == ' ') p++; while (p < line.Length && line[p] != ' ') p++; }
            return p < line.Length ? line.Substring(p + 1) : "";
        }
        int Number(int n) => int.TryParse(Arg(n), out var v) ? v : throw new ActionFailed($"{words[0]}: {words[n]} is not a number");
        switch (words[0])
        {
            // "tap ID N" picks the N-th visible view with that id; any other form goes through
            // Target.
            case "tap": Tap(words.Length == 3 && int.TryParse(words[2], out int nth) ? Nth(words[1], nth) : Target(Rest(1))); break;
            case "google": Platform.GoogleAccount = Arg(1) == "none" ? null : Arg(1); break;
            case "type": Platform.Type(Text(Arg(1)), Rest(2)); break;
            case "enter": Platform.Enter(Text(Arg(1))); break;
            case "item":
                if (!Platform.PickRow(View(Arg(1)), Number(2))) throw new ActionFailed($"item: {words[1]} has no row {words[2]}");
                break;
            case "menu":
                if (Arg(1) == "home") { if (!Platform.PickMenuItem(Android.Resource.Id.Home)) Note("(nothing handled the home button)"); break; }
                var m = Platform.Menu;
                // Matches a visible item by quoted title, else by id. When none matches, a view of
                // that name is tapped instead.
                var mi = m == null ? null : Enumerable.Range(0, m.Size()).Select(m.GetItem).FirstOrDefault(i => i.IsVisible && (Quoted(Rest(1)) is string title ? i.ToString() == title : i.ItemId == Platform.IdOf(words[1])));
                if (mi != null) { if (!Platform.PickMenuItem(mi.ItemId)) Note("(nothing handled the menu item)"); }
                else Tap(Target(Rest(1)));
                break;
            case "back": Platform.Back(); break;
            case "refresh":
                if (View(Arg(1)) is not AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout r) throw new ActionFailed($"refresh: {words[1]} is not a SwipeRefreshLayout");
                Platform.Refresh(r);
                break;
            case "dialog":
                var d = Platform.Dialogs.LastOrDefault() ?? throw new ActionFailed("dialog: no dialog is open");
                switch (Arg(1))
                {
                    // -1, -2 and -3 are Android's BUTTON_POSITIVE, BUTTON_NEGATIVE and
                    // BUTTON_NEUTRAL.
                    case "positive": Press(d, -1); break;
                    case "negative": Press(d, -2); break;
                    case "neutral": Press(d, -3); break;
                    case "item":
                        int n = Number(2);
                        if (d.Items == null || n < 0 || n >= d.Items.Length) throw new ActionFailed($"dialog: no item {n}");
                        d.Pick(n);
                        break;
                    default: throw new ActionFailed("dialog: positive|negative|neutral|item N");
                }
                break;
            case "navigate":
                if (View(Arg(1)) is not Android.Webkit.WebView w) throw new ActionFailed($"navigate: {words[1]} is not a WebView");
                Platform.Navigate(w, Arg(2));
                break;
            case "pick":
                // "cancel" answers null; any other path is made absolute and sent even when no
                // file is there.
                var answer = Rest(1) == "cancel" ? null : Path.GetFullPath(Rest(1).Length > 0 ? Rest(1) : throw new ActionFailed("pick: PATH|cancel"));
                if (answer != null && !File.Exists(answer)) Note("(no such file: " + answer + ")");
                if (!Platform.AnswerExternal(answer)) { Platform.PickerAnswers.Enqueue(answer); Note("(no picker waits; the answer is kept for the next one)"); }
                break;
            case "notification":
                int index = Number(1);
                Android.App.Notification note;
                // Locked because notifications can be posted from other threads.
                lock (Platform.Notifications) note = index >= 0 && index < Platform.Notifications.Count ? Platform.Notifications[index] : null;
                Platform.OpenNotification(note ?? throw new ActionFailed($"notification: no notification {index}"));
                break;
            case "push":
                // Checked here so bad JSON fails the action rather than reaching the app.
                try { System.Text.Json.JsonDocument.Parse(Rest(1)).Dispose(); }
                catch (System.Text.Json.JsonException e) { throw new ActionFailed("push: not JSON: " + e.Message); }
                Platform.DeliverPush(Rest(1));
                break;
            case "offline":
                SetOffline(Arg(1) switch { "on" => true, "off" => false, _ => throw new ActionFailed("offline: on|off") });
                break;
            // A negative wait counts as zero.
            case "wait": Thread.Sleep(Math.Max(0, Number(1))); break;
            // show and expect return early, so they skip the settle and print at the end.
            case "show": Idle.Settle(); Show(); return true;
            case "expect":
                var text = Rest(1);
                Idle.Settle();
                var now = Screen.Render(false);
                // Text on the screen printed after the previous action also counts, even when the
                // screen has changed since.
                if (!lastScreen.Contains(text, StringComparison.Ordinal) && !now.Contains(text, StringComparison.Ordinal))
                    throw new ActionFailed($"expect: \"{text}\" is not on the screen, which shows:\n{now.TrimEnd()}");
                Note("(ok)");
                return true;
            case "quit": return false;
            default: throw new ActionFailed($"unknown action {words[0]} (tap, google, type, enter, item, menu, back, refresh, dialog, navigate, pick, notification, push, offline, wait, show, expect, quit)");
        }
        Idle.Settle();
        Show();
        return true;
    }

    /// <summary>"TEXT" in quotes, or null.</summary>
    static string Quoted(string s) => s.Length >= 2 && s[0] == '"' && s[^1] == '"' ? s.Substring(1, s.Length - 2) : null;

    /// <summary>The path (root first) to the visible view an action names: an id, or "TEXT" shown by a text view
    /// (exactly, else as a part); the top dialog's view when a dialog is open, else the screen; list rows included.</summary>
    static List<View> Target(string what)
    {
        if (what.Length == 0) throw new ActionFailed("missing ID or \"TEXT\"");
        var text = Quoted(what);
        int id = text == null ? Id(what) : 0;
        var root = Platform.Dialogs.LastOrDefault() is DialogInfo d ? d.View : Platform.Screen;
        // A bare name matches by id; quoted text matches a whole text first and only then a part
        // of one. Quoted text gives id 0, which never matches.
        var path = PathTo(root, v => v.Id == id && id != 0)
            ?? (text == null ? null : PathTo(root, v => v is Android.Widget.TextView t && t.Text == text) ?? PathTo(root, v => v is Android.Widget.TextView t && t.Text.Contains(text, StringComparison.Ordinal)));
        if (path != null) return path;
        // A view the app has but that is not visible gives "hidden" rather than "not on the
        // screen".
        if (id != 0 && Platform.Find(id) != null) throw new ActionFailed($"{what} is hidden");
        throw new ActionFailed($"{what} is not on the screen");
    }

    /// <summary>The path to the n-th (0-based) visible view with that id, e.g. a button inside list row n.</summary>
    static List<View> Nth(string name, int n)
    {
        int id = Id(name);
        var found = new List<List<View>>();
        void Walk(View v, List<View> above)
        {
            // A view that is not Visible hides its whole subtree.
            if (v == null || v.Visibility != ViewStates.Visible) return;
            var path = new List<View>(above) { v };
            if (v.Id == id) found.Add(path);
            foreach (var c in Platform.Children(v)) Walk(c, path);
        }
        Walk(Platform.Dialogs.LastOrDefault() is DialogInfo d ? d.View : Platform.Screen, new List<View>());
        return n >= 0 && n < found.Count ? found[n] : throw new ActionFailed($"{name} {n}: only {found.Count} such views on the screen");
    }

    static List<View> PathTo(View v, Func<View, bool> match)
    {
        if (v == null || v.Visibility != ViewStates.Visible) return null;
        if (match(v)) return new List<View> { v };
        foreach (var c in Platform.Children(v))
            if (PathTo(c, match) is List<View> p) { p.Insert(0, v); return p; }
        return null;
    }

    /// <summary>A finger on the view: it, or the nearest parent that takes the click (a list row picks the row).</summary>
    static void Tap(List<View> path)
    {
        // A disabled target is only noted and does not fail the action.
        if (!path[^1].Enabled) { Note("(it is disabled: the tap does nothing)"); return; }
        for (int i = path.Count - 1; i >= 0; i--)
        {
            var v = path[i];
            // Walks from the view towards the root. A row of an AdapterView or RecyclerView picks
            // the row, but a Spinner's rows do not.
            if (i > 0 && path[i - 1] is Android.Widget.AdapterView or AndroidX.RecyclerView.Widget.RecyclerView && path[i - 1] is not Android.Widget.Spinner)
            {
                int row = Platform.Rows(path[i - 1]).ToList().IndexOf(v);
                if (row >= 0) { Platform.PickRow(path[i - 1], row); return; }
            }
            // A CompoundButton ends the walk even when the tap is not reported handled, so the tap
            // never passes to its parents.
            if (Platform.Tap(v) || v is Android.Widget.CompoundButton) return;
        }
        Note("(nothing handled the tap)");
    }

    /// <summary>
    /// Remembered so expect can match text from the last printed screen.
    /// </summary>
    static void Show() { lastScreen = Screen.Render(true); output.Write(lastScreen); }

    /// <summary>
    /// Both the platform and the Connectivity plugin are set, so the two agree.
    /// </summary>
    static void SetOffline(bool on) { Platform.Offline = on; Plugin.Connectivity.CrossConnectivity.SimulateOffline = on; }

    static void Press(DialogInfo d, int which)
    {
        if (!d.Buttons.ContainsKey(which)) throw new ActionFailed("dialog: it has no such button");
        d.Press(which);
    }

    /// <summary>
    /// An unknown name, which gives 0, fails the action.
    /// </summary>
    static int Id(string name) => Platform.IdOf(name) is int id and not 0 ? id : throw new ActionFailed($"no id named {name} in the app");
    static View View(string name) => Target(name)[^1];
    static Android.Widget.TextView Text(string name) => View(name) as Android.Widget.TextView ?? throw new ActionFailed($"{name} is not a text field");

    /// <summary>A line the host adds to its output (not part of a screen).</summary>
    public static void Note(string text) => output.WriteLine(text);
}
