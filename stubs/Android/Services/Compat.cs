// Stand-in for the Android platform (AndroidX.Core compat helpers, FileProvider, DocumentFile, connectivity, view animations, using-only namespaces): permissions granted, files local.
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using StandIn;

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>
        /// Every permission reads as granted in this stub; Android returns Denied for one the app
        /// has not been granted.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id).ToArgb();
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
    }

    /// <summary>Uris for local files: content://AUTHORITY/_file/PATH, read back by ContentResolver.</summary>
    public class FileProvider : ContentProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.ForFile(authority, file.AbsolutePath);
    }
}

namespace Android.Content
{
    public abstract class ContentProvider : Java.Lang.Object { }
}

namespace AndroidX.Core.App
{
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
    }
}

namespace AndroidX.DocumentFile.Provider
{
    public class DocumentFile : Java.Lang.Object
    {
        readonly Android.Net.Uri uri;
        DocumentFile(Android.Net.Uri uri) { this.uri = uri; }
        public static DocumentFile FromSingleUri(Context context, Android.Net.Uri singleUri) => new(singleUri);
        public string Name => Path.GetFileName(uri.LocalPath ?? uri.Path);
    }
}

namespace Android.Net
{
    /// <summary>Connected unless the host sets StandIn.Platform.Offline.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// Never null in this stub; Android gives null when there is no default network.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo => new();
    }
    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => !Platform.Offline;
    }
}

namespace Android.Views.Animations
{
    /// <summary>Nothing moves: a started animation has already ended.</summary>
    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public bool FillAfter { get; set; }
    }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id) => ResTable.Entry(id).name != null ? new Animation() : throw new Android.Content.Res.Resources.NotFoundException($"Animation resource ID #0x{id:x}");
    }
}

namespace Android.App
{
    public class DownloadManager : Java.Lang.Object { }
}

namespace Android.Icu.Text
{
    public sealed class CaseMap : Java.Lang.Object { CaseMap() { } }
}

namespace AndroidX.Core.View.Accessibility
{
    public sealed class AccessibilityEventCompat : Java.Lang.Object { AccessibilityEventCompat() { } }
}

// Namespaces the app names only in using lines; one type each makes them exist.
namespace Android.Graphics.Drawables.Shapes { public sealed class RoundRectShape : Java.Lang.Object { RoundRectShape() { } } }
namespace Android.Icu.Util { public sealed class ULocale : Java.Lang.Object { ULocale() { } } }
namespace Android.Locations { public sealed class LocationManager : Java.Lang.Object { LocationManager() { } } }
namespace Android.Systems { public sealed class ErrnoException : Java.Lang.Exception { ErrnoException() { } } }
namespace Android.Telephony.Data { public sealed class ApnSetting : Java.Lang.Object { ApnSetting() { } } }
namespace Android.Views.Accessibility { public sealed class AccessibilityManager : Java.Lang.Object { AccessibilityManager() { } } }
namespace AndroidX.AppCompat.View.Menu { public sealed class MenuBuilder : Java.Lang.Object { MenuBuilder() { } } }
namespace AndroidX.Core.Content.PM { public sealed class ShortcutInfoCompat : Java.Lang.Object { ShortcutInfoCompat() { } } }
namespace Org.W3c.Dom { public interface IDocument : Android.Runtime.IJavaObject { } }
namespace Xamarin.Android.Net { public sealed class AndroidMessageHandler : System.Net.Http.HttpClientHandler { } }
