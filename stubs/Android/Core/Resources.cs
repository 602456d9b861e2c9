// Stand-in for the Android platform (Android.Content.Res, PackageManager, ContentResolver): values read from the app's Resources/ and manifest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Graphics.Drawables;
using StandIn;

namespace Android.Content.Res
{
    public enum UiMode { NightNo = 0x10, NightYes = 0x20, NightMask = 0x30 }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources App = new();
        Configuration configuration = new();
        public sealed class Theme : Java.Lang.Object { }
        public class NotFoundException : Android.Util.AndroidRuntimeException { public NotFoundException(string message) : base(message) { } }

        public Configuration Configuration => configuration;
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new();
        /// <summary>
        /// Only the locale is taken from config, and metrics is ignored.
        /// </summary>
        public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics metrics) { configuration = new Configuration(config); if (config.locale != null) Java.Util.Locale.Default = config.locale; }
        public Android.Graphics.Color GetColor(int id) => new(ResTable.Color(id));
        public Android.Graphics.Color GetColor(int id, Theme theme) => GetColor(id);
        public ColorStateList GetColorStateList(int id) => ColorStateList.ValueOf(GetColor(id));
        public Drawable GetDrawable(int id) => Drawable.FromResource(id);
        public Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);
        public int GetIdentifier(string name, string defType, string defPackage) => ResTable.Id(defType, name);
        public string GetString(int id) => ResTable.String(id);
        public string GetString(int id, params Java.Lang.Object[] formatArgs) => JavaFormat(GetString(id), formatArgs.Select(Java.Lang.Object.Unbox).ToArray());
        public string[] GetStringArray(int id) => ResTable.StringArray(id);

        /// <summary>Java's String.format for the %s %d %f %1$s forms used in string resources.</summary>
        internal static string JavaFormat(string format, object[] args)
        {
            int next = 0;
            return Regex.Replace(format, @"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([a-zA-Z%])", m =>
            {
                char conv = m.Groups[5].Value[0];
                if (conv == '%') return "%";
                if (conv == 'n') return "\n";
                int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                // A missing argument becomes null here, where Java's String.format throws
                // MissingFormatArgumentException.
                var arg = index < args.Length ? args[index] : null;
                var prec = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : -1;
                // Only d, f and x are converted, and letters such as X or e print the argument's
                // own text. A null argument under d or f gives 0 where Java prints null, and the
                // flags +, comma and ( are not applied.
                string s = conv switch
                {
                    'd' => Convert.ToInt64(arg).ToString(),
                    'f' => Convert.ToDouble(arg).ToString("F" + (prec < 0 ? 6 : prec)),
                    'x' => Convert.ToInt64(arg).ToString("x"),
                    _ => arg?.ToString() ?? "null"
                };
                // Zero padding goes in front of a minus sign, so %04d with -5 gives "00-5" where
                // Java gives "-005".
                if (m.Groups[3].Success) { int w = int.Parse(m.Groups[3].Value); s = m.Groups[2].Value.Contains('-') ? s.PadRight(w) : s.PadLeft(w, m.Groups[2].Value.Contains('0') ? '0' : ' '); }
                return s;
            });
        }
    }

    public class Configuration : Java.Lang.Object
    {
        internal Java.Util.Locale locale;
        public Configuration() { }
        public Configuration(Configuration o) { locale = o.locale; }
        public Java.Util.Locale Locale { get => locale ?? Java.Util.Locale.Default; set => locale = value; }
        public Android.OS.LocaleList Locales => new(Locale);
        public void SetLocale(Java.Util.Locale loc) => locale = loc;
        /// <summary>Night when AppCompatDelegate.DefaultNightMode says yes, or follows the system and StandIn.Platform.Night is set.</summary>
        public UiMode UiMode => (AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode == AndroidX.AppCompat.App.AppCompatDelegate.ModeNightYes || (AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode != AndroidX.AppCompat.App.AppCompatDelegate.ModeNightNo && Platform.Night) ? UiMode.NightYes : UiMode.NightNo);
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { States = states; Colors = colors; }
        internal int[][] States { get; }
        internal int[] Colors { get; }
        internal int DefaultColor => Colors.Length > 0 ? Colors[^1] : 0;
        public static ColorStateList ValueOf(Android.Graphics.Color color) => new(new[] { new int[0] }, new[] { color.ToArgb() });
    }
}

namespace Android.OS
{
    public sealed class LocaleList : Java.Lang.Object
    {
        readonly Java.Util.Locale[] list;
        public LocaleList(params Java.Util.Locale[] locales) { list = locales; }
        public Java.Util.Locale Get(int index) => list[index];
        public int Size() => list.Length;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0 }
    public enum ScreenOrientation { Landscape = 0, Portrait = 1, Locked = 14 }
    public enum LaunchMode { Multiple = 0, SingleTask = 2 }
    [Flags] public enum PackageInfoFlags { MetaData = 128, MatchDefaultOnly = 65536, MatchAll = 131072 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    public class ResolveInfo : Java.Lang.Object { }

    /// <summary>Package info comes from Properties/AndroidManifest.xml; an intent for another app (which the host records) finds one
    /// activity, as on a phone with a viewer, and no link resolves to another app.</summary>
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new();
        public class NameNotFoundException : Java.Lang.Exception { public NameNotFoundException(string name) : base(name) { } }
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Platform.PackageName) throw new NameNotFoundException(packageName);
            var m = ResTable.Manifest;
            return new PackageInfo { VersionName = (string)m?.Attribute(ResTable.A + "versionName") ?? "1.0" };
        }
        public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => intent.target == null && intent.Action != null ? new List<ResolveInfo> { new ResolveInfo() } : new List<ResolveInfo>();
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags) => QueryIntentActivities(intent, (PackageInfoFlags)flags);
        /// <summary>
        /// Always null here, even for an intent to which QueryIntentActivities gives one match,
        /// while Android returns the best matching activity.
        /// </summary>
        public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) => null;
        public ResolveInfo ResolveActivity(Intent intent, int flags) => null;
    }
}

namespace Android.Database
{
    public interface ICursor : Android.Runtime.IJavaObject
    {
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        bool MoveToFirst();
    }
}

namespace Android.Content
{
    /// <summary>Reads the local files that file:// and stand-in content:// Uris name (the host's picker answers, FileProvider Uris).</summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new();
        static string PathOf(Android.Net.Uri uri) => uri?.LocalPath ?? throw new FileNotFoundException("No content provider: " + uri);
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(PathOf(uri));
        /// <summary>
        /// A Uri with no local path throws FileNotFoundException here, where Android's GetType
        /// returns null.
        /// </summary>
        public string GetType(Android.Net.Uri uri) => Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(Path.GetExtension(PathOf(uri)).TrimStart('.').ToLowerInvariant());
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var p = uri?.LocalPath;
            return p == null || !File.Exists(p) ? null : new FileCursor(Path.GetFileName(p), new FileInfo(p).Length);
        }

        sealed class FileCursor : Java.Lang.Object, Android.Database.ICursor
        {
            readonly object[] row;
            public FileCursor(string name, long size) { row = new object[] { name, size }; }
            public int GetColumnIndex(string columnName) => columnName == Android.Provider.IOpenableColumns.DisplayName ? 0 : columnName == Android.Provider.IOpenableColumns.Size ? 1 : -1;
            public string GetString(int columnIndex) => row[columnIndex]?.ToString();
            public bool MoveToFirst() => true;
        }
    }
}
