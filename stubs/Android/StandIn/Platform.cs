// Stand-in for the Android platform (the system side): UI queue, activity back stack, dialogs, toasts, notifications and the host-facing API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;

namespace StandIn;

/// <summary>
/// What the host drives and reads. Actions (Launch, Back, Tap, Type, Enter, PickRow, PickMenuItem, Refresh, Navigate,
/// AnswerExternal, OpenNotification, DeliverPush) run at once on the calling thread; what they post (activity starts,
/// fragment commits, RunOnUiThread from other threads, await continuations on the UI thread, Spinner selections, WebView
/// page callbacks) runs when the host calls RunUntilIdle (give it a settle time to catch awaited delays and background work).
/// Files, preferences and the database live under DataDir.
/// </summary>
public static class Platform
{
    static readonly object gate = new();
    static readonly PriorityQueue<Action, (long due, long seq)> queue = new();
    static readonly AutoResetEvent posted = new(false);
    static readonly UiContext context = new();
    static long clock, seq;
    static Thread uiThread;
    static readonly List<Activity> stack = new();
    static readonly List<DialogInfo> dialogs = new();
    static readonly Dictionary<Type, Firebase.Messaging.FirebaseMessagingService> services = new();
    static (object requester, int code, Intent intent)? pending;
    static string dataDir, pushToken;

    /// <summary>The app's data folder (FilesDir, shared_prefs/, cache/, external/); default: the Personal folder ($HOME), as Xamarin's FilesDir.</summary>
    public static string DataDir { get => dataDir ??= Environment.GetFolderPath(Environment.SpecialFolder.Personal) is { Length: > 0 } p ? p : Path.Combine(Path.GetTempPath(), "standin"); set => dataDir = value; }
    /// <summary>Run as another edition (e.g. "cl.fenbetor.pelrefenfamilia"); default: the manifest's package.</summary>
    public static string PackageNameOverride { get; set; }
    /// <summary>ConnectivityManager reports no connection.</summary>
    public static bool Offline { get; set; }
    /// <summary>The system is in night mode (used when the app follows the system).</summary>
    public static bool Night { get; set; }
    /// <summary>FirebaseInstanceId.Token; default: a token generated once and kept under DataDir.</summary>
    public static string PushToken { get => pushToken ??= StableToken(); set => pushToken = value; }
    /// <summary>The Google account (e-mail) sign-in hands back; null: sign-in fails.</summary>
    public static string GoogleAccount { get; set; }
    /// <summary>Where Android.Util.Log writes (null: nowhere).</summary>
    public static TextWriter Log { get; set; }

    /// <summary>The activity back stack, bottom first, and the one in front.</summary>
    public static IReadOnlyList<Activity> Activities { get { lock (stack) return stack.ToList(); } }
    public static Activity Current { get { lock (stack) return stack.LastOrDefault(); } }
    /// <summary>Open dialogs, the top one last.</summary>
    public static IReadOnlyList<DialogInfo> Dialogs { get { lock (dialogs) return dialogs.ToList(); } }
    public static List<string> Toasts { get; } = new();
    public static List<Notification> Notifications { get; } = new();
    public static Dictionary<string, NotificationChannel> Channels { get; } = new();
    /// <summary>Intents no app class handles (browser, dialer, maps, pickers, camera, share …), in order.</summary>
    public static List<Intent> ExternalIntents { get; } = new();
    public static List<string> Topics { get; } = new();
    public static List<(string name, Android.OS.Bundle parameters)> AnalyticsEvents { get; } = new();
    /// <summary>Answers for the next pickers/camera started for a result: a file path, or null to cancel.</summary>
    public static Queue<string> PickerAnswers { get; } = new();
    /// <summary>An external intent started for a result is waiting for AnswerExternal.</summary>
    public static bool AwaitingAnswer => pending != null;

    internal static string PackageName => PackageNameOverride ?? (string)ResTable.Manifest?.Attribute("package") ?? ResTable.App?.GetName().Name ?? "app";
    internal static View Focus { get; set; }
    internal static bool IsUiThread => uiThread == null || Thread.CurrentThread == uiThread;
    internal static string Dir(string sub) { var p = sub == null ? DataDir : Path.Combine(DataDir, sub); Directory.CreateDirectory(p); return p; }

    // ---- UI queue

    /// <summary>Queues work for the UI thread; a delay orders it after earlier work due sooner, without real waiting.</summary>
    public static void Post(Action action, long delayMillis = 0)
    {
        lock (gate) queue.Enqueue(action, (clock + Math.Max(0, delayMillis), seq++));
        posted.Set();
    }

    /// <summary>Runs queued work on this thread (now the UI thread) until none is due within a minute of queue time; then waits up to settleMillis for background work to post more. Returns how many items ran.</summary>
    public static int RunUntilIdle(int settleMillis = 0)
    {
        uiThread = Thread.CurrentThread;
        SynchronizationContext.SetSynchronizationContext(context);
        long horizon; lock (gate) horizon = clock + 60_000;
        int n = 0;
        while (true)
        {
            Action a = null;
            lock (gate)
                if (queue.TryPeek(out var next, out var p) && p.due <= horizon) { queue.Dequeue(); clock = Math.Max(clock, p.due); a = next; }
            if (a == null) { if (settleMillis > 0 && posted.WaitOne(settleMillis)) continue; return n; }
            a(); n++;
        }
    }

    sealed class UiContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => Platform.Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Platform.Post(() => { try { d(state); } finally { done.Set(); } });
            done.Wait();
        }
        public override SynchronizationContext CreateCopy() => this;
    }

    // ---- starting the app and moving between screens

    /// <summary>Creates the app's [Application] class (if any) and calls OnCreate, then queues the start of its
    /// [Activity(MainLauncher = true)]; a url ("schoolnet://…") starts the activity whose intent filter takes it, as a VIEW intent's data.</summary>
    public static void Launch(Assembly app = null, string url = null)
    {
        uiThread = Thread.CurrentThread;
        SynchronizationContext.SetSynchronizationContext(context);
        if (app != null) ResTable.App = app;
        var asm = ResTable.App ?? throw new InvalidOperationException("No loaded assembly carries [ResourceDesigner(IsApplication = true)]");
        var types = asm.GetTypes();
        var main = url == null ? types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true) ?? throw new InvalidOperationException("No [Activity(MainLauncher = true)] in " + asm.GetName().Name)
            : types.FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => Handles(f, url))) ?? throw new ActivityNotFoundException("No activity of " + asm.GetName().Name + " handles " + url);
        var appType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
        var application = appType == null ? new Application()
            : (Application)(appType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }) is ConstructorInfo c
                ? c.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(appType));
        Application.Context = application;
        application.OnCreate();
        var intent = new Intent(application, main);
        if (url == null) intent.SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
        else intent.SetAction(Intent.ActionView).AddCategory(Intent.CategoryBrowsable).SetData(Android.Net.Uri.Parse(url));
        Post(() => Start(main, intent, null, -1));
    }

    /// <summary>As Android resolves a link: a VIEW filter with the link's scheme and its host (or any host).</summary>
    static bool Handles(IntentFilterAttribute f, string url) => Uri.TryCreate(url, UriKind.Absolute, out var u) && f.Actions?.Contains(Intent.ActionView) == true
        && string.Equals(f.DataScheme, u.Scheme, StringComparison.OrdinalIgnoreCase) && (f.DataHost is null or "*" || string.Equals(f.DataHost, u.Host, StringComparison.OrdinalIgnoreCase));

    internal static void StartActivity(Context from, Intent intent, int requestCode, object requester)
    {
        var type = intent.target;
        if (type == null || !typeof(Activity).IsAssignableFrom(type))
        {
            lock (ExternalIntents) ExternalIntents.Add(intent);
            if (requestCode >= 0)
            {
                pending = (requester, requestCode, intent);
                if (PickerAnswers.Count > 0) { var answer = PickerAnswers.Dequeue(); Post(() => AnswerExternal(answer)); }
            }
            return;
        }
        Post(() => Start(type, intent, requester, requestCode));
    }

    static bool NoHistory(Activity a) => a.Attribute?.NoHistory == true || (a.Intent?.Flags & ActivityFlags.NoHistory) != 0;

    static void Start(Type type, Intent intent, object requester, int requestCode)
    {
        var top = Current;
        var mode = type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? Android.Content.PM.LaunchMode.Multiple;
        if ((intent.Flags & ActivityFlags.ClearTop) != 0 || mode == Android.Content.PM.LaunchMode.SingleTask)
        {
            var list = Activities;
            int i = list.ToList().FindLastIndex(a => a.GetType() == type);
            if (i >= 0)
            {
                for (int j = list.Count - 1; j > i; j--) Remove(list[j], false);
                var existing = list[i];
                if (mode == Android.Content.PM.LaunchMode.SingleTask)
                {
                    if (existing.state == Activity.State.Stopped) existing.Go(Activity.State.Started);
                    existing.OnNewIntent(intent);
                    if (existing.state != Activity.State.Resumed) existing.Go(Activity.State.Resumed);
                    return;
                }
                Remove(existing, false);
            }
            top = Current;
        }
        var act = (Activity)Activator.CreateInstance(type);
        act.Intent = intent; act.requester = requester; act.requestCode = requestCode;
        if (top?.state == Activity.State.Resumed) top.Go(Activity.State.Paused);
        lock (stack) stack.Add(act);
        act.Go(Activity.State.Created);
        if (act.state == Activity.State.Created && !act.finishing) { act.Go(Activity.State.Started); act.Go(Activity.State.Resumed); }
        if (top != null && Activities.Contains(top))
        {
            if (top.state == Activity.State.Paused) top.Go(Activity.State.Stopped);
            if (NoHistory(top)) { lock (stack) stack.Remove(top); top.Go(Activity.State.Destroyed); }
        }
    }

    internal static void Finish(Activity a) { a.finishing = true; Post(() => Remove(a, true)); }
    internal static void FinishAll() { foreach (var a in Activities) a.finishing = true; Post(() => { foreach (var a in Activities.Reverse()) Remove(a, true); }); }

    static void Remove(Activity a, bool result)
    {
        bool top;
        lock (stack) { if (!stack.Contains(a)) return; top = stack[^1] == a; stack.Remove(a); }
        a.finishing = true;
        if (a.state == Activity.State.Resumed) a.Go(Activity.State.Paused);
        foreach (var d in Dialogs.Where(d => d.Dialog.Context == a)) Closed(d);
        var next = Current;
        if (top && next != null && next.state != Activity.State.Resumed)
        {
            if (next.state == Activity.State.Stopped) next.Go(Activity.State.Started);
            if (result) Deliver(a);
            next.Go(Activity.State.Resumed);
        }
        else if (result) Deliver(a);
        if (a.state is Activity.State.Started or Activity.State.Paused) a.Go(Activity.State.Stopped);
        if (a.state != Activity.State.Destroyed) a.Go(Activity.State.Destroyed);
        if (Focus != null && a.Contains(Focus)) Focus = null;
    }

    static void Deliver(Activity a)
    {
        if (a.requestCode < 0) return;
        if (a.requester is Fragment f) f.OnActivityResult(a.requestCode, (int)a.resultCode, a.resultData);
        else if (a.requester is Activity r) r.OnActivityResult(a.requestCode, a.resultCode, a.resultData);
    }

    internal static void Recreate(Activity a) => Post(() =>
    {
        int i; lock (stack) i = stack.IndexOf(a);
        if (i < 0) return;
        bool front = a.state == Activity.State.Resumed;
        var n = (Activity)Activator.CreateInstance(a.GetType());
        n.Intent = a.Intent; n.requester = a.requester; n.requestCode = a.requestCode;
        if (front) a.Go(Activity.State.Paused);
        if (a.state is Activity.State.Started or Activity.State.Paused) a.Go(Activity.State.Stopped);
        a.Go(Activity.State.Destroyed);
        lock (stack) stack[i] = n;
        n.Go(Activity.State.Created); n.Go(Activity.State.Started);
        if (front) n.Go(Activity.State.Resumed); else n.Go(Activity.State.Stopped);
    });

    // ---- host actions

    /// <summary>The back key: cancels the top dialog, else the current activity's OnBackPressed (default: Finish; pops fragments first).</summary>
    public static void Back()
    {
        var d = Dialogs.LastOrDefault();
        if (d != null) { d.Dialog.OnBackPressed(); return; }
        Current?.OnBackPressed();
    }

    /// <summary>A tap on a visible, enabled view (PerformClick; a check box toggles). False when nothing handled it.</summary>
    public static bool Tap(View view) => view != null && view.Enabled && view.Shown && view.PerformClick();

    /// <summary>Replaces the text of an EditText/TextView (its watchers and TextChanged/AfterTextChanged run).</summary>
    public static void Type(View view, string text) { var tv = (TextView)view; tv.RequestFocus(); tv.Text = text; }

    /// <summary>The keyboard's action key on a text field (EditorAction with its ImeOptions, Done by default).</summary>
    public static void Enter(View view) { var tv = (TextView)view; tv.OnEditorAction(tv.ImeOptions == Android.Views.InputMethods.ImeAction.Unspecified ? Android.Views.InputMethods.ImeAction.Done : tv.ImeOptions); }

    /// <summary>Picks row N of a ListView/GridView (ItemClick), ExpandableListView (flattened rows: GroupClick/ChildClick),
    /// Spinner (ItemSelected), RecyclerView (clicks the bound item view), TabLayout (selects the tab) or ViewPager/ViewPager2 (page).</summary>
    public static bool PickRow(View list, int position)
    {
        switch (list)
        {
            case Spinner s: s.SetSelection(position); return true;
            case AdapterView av: return position >= 0 && position < av.Rows.Count && av.PerformItemClick(av.Rows[position], position, av is ExpandableListView ? 0 : av.RawAdapter.GetItemId(position));
            case RecyclerView rv: return position >= 0 && position < rv.Holders.Count && rv.Holders[position].ItemView.PerformClick();
            case Google.Android.Material.Tabs.TabLayout t: var tab = t.GetTabAt(position); tab?.Select(); return tab != null;
            case AndroidX.ViewPager.Widget.ViewPager vp: vp.SetCurrentItem(position, false); return true;
            case AndroidX.ViewPager2.Widget.ViewPager2 vp2: vp2.SetCurrentItem(position, false); return true;
            default: return false;
        }
    }

    /// <summary>The current activity's options menu; null when it shows none. An item's ToString() is its title.</summary>
    public static IMenu Menu => Current?.OptionsMenu;

    /// <summary>Selects an item of the options menu (activity first, then its fragments); android.R.id.home
    /// (Android.Resource.Id.Home, "android:home") is the toolbar's up/navigation button.</summary>
    public static bool PickMenuItem(int id)
    {
        var a = Current;
        var item = a?.OptionsMenu?.FindItem(id) ?? (id == Android.Resource.Id.Home && a != null ? new Android.Views.MenuItem(a, id) : null);
        return item != null && item.IsEnabled && a.ItemSelected(item);
    }

    /// <summary>The pull-to-refresh gesture on a SwipeRefreshLayout (raises Refresh).</summary>
    public static void Refresh(View view) => ((AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout)view).Pull();

    /// <summary>Follows a link inside a WebView: its client's ShouldOverrideUrlLoading decides, else the page loads.</summary>
    public static void Navigate(Android.Webkit.WebView view, string url) => view.Navigate(url);

    /// <summary>Answers the external activity waiting for a result (file/document picker): a file path, delivered as a
    /// content Uri (ContentResolver reads it) with Result.Ok, or null for Result.Canceled. False when none waits.</summary>
    public static bool AnswerExternal(string path)
    {
        if (pending is not var (requester, code, _)) return false;
        pending = null;
        Intent data = null;
        var rc = Result.Canceled;
        if (path != null)
        {
            rc = Result.Ok;
            var uri = Android.Net.Uri.ForFile(PackageName + ".standin", Path.GetFullPath(path));
            data = new Intent().SetData(uri);
        }
        Post(() =>
        {
            if (requester is Fragment f) f.OnActivityResult(code, (int)rc, data);
            else (requester as Activity)?.OnActivityResult(code, rc, data);
        });
        return true;
    }

    /// <summary>A tap on a posted notification: its PendingIntent is sent (auto-cancel removes it).</summary>
    public static void OpenNotification(Notification n)
    {
        if (n.AutoCancel) lock (Notifications) Notifications.Remove(n);
        n.ContentIntent?.Send();
    }

    /// <summary>A push message arrives: the app's FirebaseMessagingService (created and OnCreate'd once) gets OnMessageReceived.
    /// JSON: {"from":…, "data":{…}, "notification":{"body":…}}, or a flat object taken as the data.</summary>
    public static void DeliverPush(string json)
    {
        var root = JsonDocument.Parse(json).RootElement;
        var data = new Dictionary<string, string>();
        string Str(JsonElement e) => e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
        bool shaped = root.TryGetProperty("data", out var d) | root.TryGetProperty("notification", out var nt);
        foreach (var p in (shaped ? (d.ValueKind == JsonValueKind.Object ? d : default) : root).EnumerateObjectSafe()) data[p.Name] = Str(p.Value);
        var note = nt.ValueKind == JsonValueKind.Object ? new Firebase.Messaging.RemoteMessage.Notification(nt.TryGetProperty("body", out var b) ? Str(b) : null) : null;
        var from = root.TryGetProperty("from", out var fr) ? Str(fr) : "/topics/standin";
        var type = ResTable.App?.GetTypes().FirstOrDefault(x => typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(x) && !x.IsAbstract) ?? throw new InvalidOperationException("The app has no FirebaseMessagingService");
        if (!services.TryGetValue(type, out var svc)) { services[type] = svc = (Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(type); svc.OnCreate(); }
        svc.OnMessageReceived(new Firebase.Messaging.RemoteMessage(from, data, note));
    }
    static IEnumerable<JsonProperty> EnumerateObjectSafe(this JsonElement e) => e.ValueKind == JsonValueKind.Object ? e.EnumerateObject() : Enumerable.Empty<JsonProperty>();

    // ---- reading the screen

    /// <summary>The root of the current activity's content (android.R.id.content).</summary>
    public static View Screen => Current?.Content;

    /// <summary>A view by id: in the top dialog first, then in the current activity.</summary>
    public static View Find(int id) => Dialogs.LastOrDefault()?.View?.FindViewById(id) ?? Current?.FindViewById(id);

    /// <summary>The views under a view as shown: ViewGroup children (a DrawerLayout's open drawers only), list rows, a Spinner's selected row.</summary>
    public static IReadOnlyList<View> Children(View v) => v switch
    {
        Spinner s => s.SelectedView == null ? new View[0] : new[] { s.SelectedView },
        AdapterView av => av.Rows.ToList(),
        RecyclerView rv => rv.Holders.Select(h => h.ItemView).ToList(),
        AndroidX.DrawerLayout.Widget.DrawerLayout dl => dl.children.Where(dl.IsShownChild).ToList(),
        ViewGroup g => g.children.ToList(),
        _ => new View[0]
    };

    /// <summary>Row views of a list-like view (a Spinner's drop-down rows).</summary>
    public static IReadOnlyList<View> Rows(View list) => list switch { AdapterView av => av.Rows.ToList(), RecyclerView rv => rv.Holders.Select(h => h.ItemView).ToList(), _ => new View[0] };

    /// <summary>Depth-first walk of the visible views under root (Gone/Invisible subtrees skipped).</summary>
    public static IEnumerable<(View view, int depth)> Walk(View root, int depth = 0)
    {
        if (root == null || root.Visibility != ViewStates.Visible) yield break;
        yield return (root, depth);
        foreach (var c in Children(root)) foreach (var x in Walk(c, depth + 1)) yield return x;
    }

    /// <summary>A view's text: a TextView's own, else the visible texts under it joined by " | ".</summary>
    public static string TextOf(View v) => v is TextView tv ? tv.Text : string.Join(" | ", Walk(v).Select(x => x.view).OfType<TextView>().Select(t => t.Text).Where(t => !string.IsNullOrEmpty(t)));

    /// <summary>"name" of an app id (Resource.Id.name), "android:name" of a framework one; null when unknown.</summary>
    public static string IdName(int id) { var (k, n) = ResTable.Entry(id); return n == null ? null : k.StartsWith("android:") ? "android:" + n : n; }
    /// <summary>The value of Resource.Id.name (0 when unknown); "android:home" etc. for framework ids.</summary>
    public static int IdOf(string name) => name.StartsWith("android:") ? ResTable.Id("android:id", name.Substring(8)) : ResTable.Id("id", name);
    /// <summary>Puts a value over the app's string resource (a resource overlay), e.g. a server setting; null removes it.</summary>
    public static void OverrideString(string name, string value) { if (value == null) ResTable.overlay.Remove("string/" + name); else ResTable.overlay["string/" + name] = value; }
    /// <summary>The value of string resource name as the app reads it (null when unknown).</summary>
    public static string StringResource(string name) { int id = ResTable.Id("string", name); return id == 0 ? null : ResTable.String(id); }
    /// <summary>The fragments added to a fragment's child manager (none when it has none).</summary>
    public static IReadOnlyList<Fragment> ChildFragments(Fragment f) => f.Children?.Fragments.ToList() ?? new List<Fragment>();
    /// <summary>Any resource's "kind/name" (e.g. "drawable/logo"); null when unknown.</summary>
    public static string ResourceName(int id) { var (k, n) = ResTable.Entry(id); return n == null ? null : k + "/" + n; }

    internal static void Opened(DialogInfo d) { lock (dialogs) { dialogs.Remove(d); dialogs.Add(d); } }
    internal static void Closed(DialogInfo d) { lock (dialogs) dialogs.Remove(d); }

    /// <summary>Forgets everything (activities without callbacks, queue, records, cached preferences) for a fresh launch in the same process.</summary>
    public static void Reset()
    {
        lock (gate) { queue.Clear(); clock = 0; }
        lock (stack) stack.Clear();
        lock (dialogs) dialogs.Clear();
        foreach (var l in new System.Collections.IList[] { Toasts, Notifications, ExternalIntents, Topics, AnalyticsEvents }) lock (l) l.Clear();
        Channels.Clear(); PickerAnswers.Clear(); services.Clear();
        pending = null; Focus = null; pushToken = null; Application.Context = null;
        SharedPreferences.Forget();
        var lbm = AndroidX.LocalBroadcastManager.Content.LocalBroadcastManager.GetInstance(null); lock (lbm.receivers) lbm.receivers.Clear();
    }

    static string StableToken()
    {
        var f = Path.Combine(Dir("standin"), "push_token");
        if (!File.Exists(f)) File.WriteAllText(f, "standin-" + Guid.NewGuid().ToString("N"));
        return File.ReadAllText(f).Trim();
    }
}

/// <summary>An open dialog as the host sees it; Press/Pick/Cancel act as the user would.</summary>
public sealed class DialogInfo
{
    internal DialogInfo(Dialog dialog) { Dialog = dialog; }
    public Dialog Dialog { get; }
    public string Title => Dialog.p.title;
    public string Message => Dialog.p.message;
    /// <summary>The custom or content view (a DatePicker for date dialogs).</summary>
    public View View => Dialog.view;
    /// <summary>List items (plain, multi-choice, or adapter rows' text); null when none. Checked: multi-choice marks.</summary>
    public string[] Items => Dialog.p.items ?? Dialog.List?.Rows.Select(Platform.TextOf).ToArray();
    public bool[] Checked => Dialog.p.checkedItems;
    /// <summary>Buttons by which: -1 positive, -2 negative, -3 neutral.</summary>
    public IDictionary<int, string> Buttons => Dialog.p.buttons.ToDictionary(b => b.Key, b => b.Value.text);
    public void Press(int which) => Dialog.Press(which);
    public void Pick(int index) => Dialog.Pick(index);
    public void Cancel() => Dialog.OnBackPressed();
}
