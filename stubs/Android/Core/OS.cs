// Stand-in for the Android platform (Android.OS, Android.Util, Android.Provider): build info, async tasks over the UI queue, logging, paths under the data folder.
using System;
using System.Threading.Tasks;
using StandIn;

namespace Android.OS
{
    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, R = 30, S = 31, Tiramisu = 33 }

    public static class Build
    {
        public static string Manufacturer => "standin";
        public static string Model => "StandIn";
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
            public static string Sdk => ((int)SdkInt).ToString();
        }
    }

    public class Handler : Java.Lang.Object { }

    /// <summary>Paths live under the host's data folder (StandIn.Platform.DataDir).</summary>
    public static class Environment
    {
        public static string DirectoryPictures => "Pictures";
        public static Java.IO.File ExternalStorageDirectory => new(Platform.Dir("external"));
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new(Platform.Dir("external/" + type));
    }

    /// <summary>Execute runs OnPreExecute, then DoInBackground on a pool thread, then OnPostExecute on the UI queue.</summary>
    public abstract class AsyncTask : Java.Lang.Object
    {
        protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] native_parms);
        protected virtual void OnPreExecute() { }
        protected virtual void OnPostExecute(Java.Lang.Object result) { }
        public AsyncTask Execute(params Java.Lang.Object[] @params)
        {
            OnPreExecute();
            // Calling Execute again starts another run, where Android throws once a task has been
            // executed. An exception from DoInBackground stays in the unobserved Task, and
            // OnPostExecute is skipped.
            Task.Run(() => { var r = DoInBackground(@params); Platform.Post(() => OnPostExecute(r)); });
            return this;
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet : Android.Runtime.IJavaObject
    {
    }

    public class AndroidRuntimeException : Java.Lang.RuntimeException { public AndroidRuntimeException() { } public AndroidRuntimeException(string message) : base(message) { } }

    /// <summary>Log lines go to StandIn.Platform.Log when the host sets it.</summary>
    public static class Log
    {
        static int Write(string level, string tag, string msg) { Platform.Log?.WriteLine($"{level}/{tag}: {msg}"); return 0; }
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Info(string tag, string format, params object[] args) => Write("I", tag, string.Format(format, args));
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Error(string tag, string format, params object[] args) => Write("E", tag, string.Format(format, args));
    }

    [Flags] public enum Base64Flags { Default = 0 }
    public static class Base64
    {
        /// <summary>
        /// The flags are ignored and the result is one unbroken line, while Android's Default flag
        /// wraps the output at 76 characters and ends it with a newline.
        /// </summary>
        public static string EncodeToString(byte[] input, Base64Flags flags) => Convert.ToBase64String(input);
    }

    public enum ComplexUnitType { Dip = 1, In = 4 }
    public class DisplayMetrics : Java.Lang.Object { internal float Density => 2f; }
    public static class TypedValue
    {
        /// <summary>
        /// Units other than Dip come back unchanged, where Android multiplies inches by the
        /// display's xdpi.
        /// </summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch { ComplexUnitType.Dip => value * metrics.Density, _ => value };
    }
}

namespace Android.Provider
{
    public interface IOpenableColumns { public const string DisplayName = "_display_name"; public const string Size = "_size"; }

    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                public static Android.Graphics.Bitmap GetBitmap(Android.Content.ContentResolver cr, Android.Net.Uri url) { using var s = cr.OpenInputStream(url); return Android.Graphics.BitmapFactory.DecodeStream(s); }
            }
        }
    }

    public static class ContactsContract
    {
        public static class Intents { public static class Insert { public const string Action = "android.intent.action.INSERT"; public const string Name = "name"; public const string Phone = "phone"; public const string Email = "email"; } }
    }

    public static class DocumentsContract { }
    public static class Settings { public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS"; }
}
