// Stand-in for the Android platform (Android.App.Activity and the AndroidX activity chain): lifecycle driven by StandIn.Platform's back stack.
using System;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    public class Activity : ContextThemeWrapper
    {
        internal enum State { New, Created, Started, Resumed, Paused, Stopped, Destroyed }
        internal State state;
        internal bool finishing, menuDirty = true;
        internal Result resultCode = Result.Canceled;
        internal Intent resultData;
        internal object requester;
        internal int requestCode = -1;
        internal Android.Views.Menu menu;
        FrameLayout content;
        Window window;
        ActionBar actionBar;
        string title;

        public Intent Intent { get; set; }
        public Application Application => Android.App.Application.Context as Application;
        public ActionBar ActionBar => actionBar ??= new ActionBar(this);
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public virtual MenuInflater MenuInflater => new(this);
        public Window Window => window ??= new Window();
        public string Title { get => title; set { title = value; OnTitleChanged(value); } }
        internal virtual void OnTitleChanged(string value) { }
        /// <summary>The focused view when it is on this screen, else the content root.</summary>
        public View CurrentFocus => Platform.Focus is View f && Contains(f) ? f : Content;
        internal FrameLayout Content => content ??= new FrameLayout(this) { Id = Android.Resource.Id.Content };
        internal bool Contains(View v) { for (var p = v; p != null; p = p.parent) if (p == content) return true; return false; }
        internal ActivityAttribute Attribute => GetType().GetCustomAttribute<ActivityAttribute>();

        public virtual void SetContentView(int layoutResID) { Content.RemoveAllViews(); LayoutInflater.Inflate(layoutResID, Content, true); }
        public virtual void SetContentView(View view) { Content.RemoveAllViews(); Content.AddView(view); }
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewById(int id) => Content.FindViewById(id);
        public virtual void Finish() => Platform.Finish(this);
        public void FinishAffinity() => Platform.FinishAll();
        public bool IsDestroyed => state == State.Destroyed;
        public void InvalidateOptionsMenu() { menuDirty = true; Platform.Post(BuildMenu); }
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        public virtual void Recreate() => Platform.Recreate(this);
        /// <summary>
        /// Does nothing and never calls back, whereas Android shows the permission request and then
        /// delivers the outcome to OnRequestPermissionsResult.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) { }
        public void RunOnUiThread(Action action) { if (Platform.IsUiThread) action(); else Platform.Post(action); }
        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data) { this.resultCode = resultCode; resultData = data; }
        public override void StartActivity(Intent intent) => Platform.StartActivity(this, intent, -1, null);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => Platform.StartActivity(this, intent, requestCode, this);
        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnRestart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPostResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnNewIntent(Intent intent) { }
        protected internal virtual void OnSaveInstanceState(Bundle outState) { }
        protected internal virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>Fragment state that matches this activity's state (0 none … 4 resumed).</summary>
        internal int FragmentState => state switch { State.Created => 2, State.Started or State.Paused => 3, State.Resumed => 4, State.Stopped => 2, _ => 0 };
        internal virtual void DispatchFragments() { }
        internal virtual void DispatchMenu(IMenu m, bool create) { }
        internal virtual bool DispatchItem(IMenuItem item) => false;
        internal void Go(State s)
        {
            switch (s)
            {
                case State.Created:
                    if (Attribute?.Label is string label) Title = ResTable.Text(label);
                    // OnCreate, like OnPostCreate below, always gets null here, whereas Android
                    // passes the Bundle filled by OnSaveInstanceState when it recreates an
                    // activity.
                    state = s; OnCreate(null); DispatchFragments(); break;
                case State.Started: if (state == State.Stopped) OnRestart(); OnStart(); state = s; DispatchFragments(); break;
                case State.Resumed:
                    if (state == State.Created) OnPostCreate(null);
                    OnResume(); state = s; OnPostResume(); DispatchFragments();
                    if (menuDirty) Platform.Post(BuildMenu);
                    break;
                case State.Paused: state = s; DispatchFragments(); OnPause(); break;
                case State.Stopped: state = s; DispatchFragments(); OnStop(); break;
                case State.Destroyed: state = s; DispatchFragments(); OnDestroy(); break;
            }
        }
        internal void BuildMenu()
        {
            if (!menuDirty || state >= State.Stopped) return;
            menuDirty = false;
            var m = new Android.Views.Menu(this);
            if (OnCreateOptionsMenu(m)) { DispatchMenu(m, true); OnPrepareOptionsMenu(m); DispatchMenu(m, false); menu = m; }
            else menu = null;
            OnMenuBuilt();
        }
        internal virtual void OnMenuBuilt() { }
        /// <summary>The options menu currently shown (null when the activity shows none).</summary>
        internal IMenu OptionsMenu { get { BuildMenu(); return menu; } }
        internal bool ItemSelected(IMenuItem item) => OnOptionsItemSelected(item) || DispatchItem(item);
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Activity activity;
        internal ActionBar(Activity a) { activity = a; }
        public string Title { get => activity.Title; set => activity.Title = value; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetDisplayUseLogoEnabled(bool useLogo) { }
        public void SetIcon(int resId) { }
        public void SetIcon(Android.Graphics.Drawables.Drawable icon) { }
    }
}

namespace AndroidX.Core.App
{
    public class ComponentActivity : Android.App.Activity { }
}

namespace AndroidX.Activity
{
    public class ComponentActivity : AndroidX.Core.App.ComponentActivity { }
}

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        FragmentManager fragments;
        public FragmentManager SupportFragmentManager => fragments ??= new FragmentManager(this, null);
        internal override void DispatchFragments() => fragments?.MoveAll(FragmentState);
        internal override void DispatchMenu(IMenu m, bool create) => fragments?.DispatchMenu(m, create, MenuInflater);
        internal override bool DispatchItem(IMenuItem item) => fragments != null && fragments.DispatchItem(item);
    }
}
