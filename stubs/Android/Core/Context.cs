// Stand-in for the Android platform (Android.Content.Context and wrappers, Application, Service, receivers, manifest attributes): services, files and resources of the one app.
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using StandIn;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ClipboardService = "clipboard", ConnectivityService = "connectivity", DownloadService = "download", InputMethodService = "input_method",
            LayoutInflaterService = "layout_inflater", NotificationService = "notification", WindowService = "window";
        static readonly Dictionary<string, Java.Lang.Object> services = new();

        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual string PackageName => Platform.PackageName;
        public virtual Resources Resources => Resources.App;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual Java.IO.File CacheDir => new(Platform.Dir("cache"));
        /// <summary>
        /// Always answers Granted, whereas Android answers Denied for a dangerous permission the
        /// user has not granted.
        /// </summary>
        public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;
        public Android.Graphics.Color GetColor(int id) => Resources.GetColor(id);
        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            lock (services)
            {
                if (name == LayoutInflaterService) return Android.Views.LayoutInflater.From(this);
                if (services.TryGetValue(name, out var s)) return s;
                // Only these four names get a service here, besides the layout inflater handled
                // above; DownloadService and WindowService, though declared, give null, whereas
                // Android returns a DownloadManager and a WindowManager.
                s = name switch
                {
                    NotificationService => new Android.App.NotificationManager(), ConnectivityService => new Android.Net.ConnectivityManager(),
                    ClipboardService => new ClipboardManager(), InputMethodService => new Android.Views.InputMethods.InputMethodManager(), _ => null
                };
                if (s != null) services[name] = s;
                return s;
            }
        }
        public virtual void StartActivity(Intent intent) => Platform.StartActivity(this, intent, -1, null);
        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        protected ContextWrapper(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        /// <summary>
        /// Always the application context here, whereas Android returns the context this wrapper
        /// was built or attached with.
        /// </summary>
        public virtual Context BaseContext => Android.App.Application.Context;
    }

    public enum FileCreationMode { Private = 0, Append = 32768 }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        internal readonly string action;
        public IntentFilter(string action) { this.action = action; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { public bool Enabled { get; set; } public bool Exported { get; set; } public string Name { get; set; } }
}

namespace Android.App
{
    using Android.Content;

    public class Application : ContextWrapper
    {
        static Application current;
        public Application() { }
        protected Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public static Context Context { get => current ??= new Application(); internal set => current = (Application)value; }
        public virtual void OnCreate() { }
        public override Context ApplicationContext => this;
    }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { public string Label { get; set; } public string Icon { get; set; } public string Theme { get; set; } public bool AllowBackup { get; set; } public bool Debuggable { get; set; } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { public bool Exported { get; set; } public bool Enabled { get; set; } public string Name { get; set; } public string Permission { get; set; } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute { public MetaDataAttribute(string name) { Name = name; } public string Name { get; } public string Resource { get; set; } public string Value { get; set; } }
}

namespace Android.Annotation
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TargetApiAttribute : Attribute { public int Value { get; set; } }
}

namespace AndroidX.Multidex
{
    public class MultiDexApplication : Android.App.Application
    {
        public MultiDexApplication() { }
        protected MultiDexApplication(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace AndroidX.LocalBroadcastManager.Content
{
    using Android.Content;

    /// <summary>Keeps the registered receivers; the app sends no broadcast.</summary>
    public sealed class LocalBroadcastManager : Java.Lang.Object
    {
        static readonly LocalBroadcastManager instance = new();
        internal readonly List<(BroadcastReceiver r, IntentFilter f)> receivers = new();
        public static LocalBroadcastManager GetInstance(Context context) => instance;
        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { lock (receivers) receivers.Add((receiver, filter)); }
        public void UnregisterReceiver(BroadcastReceiver receiver) { lock (receivers) receivers.RemoveAll(x => x.r == receiver); }
    }
}
