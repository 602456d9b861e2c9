// Stand-in for the Android platform (notifications, pending intents, ringtones, media player): posted notifications are kept in StandIn.Platform.Notifications.
using System;
using Android.Content;
using Android.Graphics;
using StandIn;

namespace Android.App
{
    public enum NotificationImportance { None = 0, Min = 1, Default = 3 }
    [Flags] public enum PendingIntentFlags { OneShot = 0x40000000, Immutable = 0x04000000 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { this.id = id; }
        internal readonly string id;
        public string Description { get; set; }
    }

    /// <summary>A posted notification as the host sees it: id, channel, title, text and the PendingIntent a tap sends.</summary>
    public class Notification : Java.Lang.Object
    {
        public int Id { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        internal bool AutoCancel { get; set; }
        internal PendingIntent ContentIntent { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel) { lock (Platform.Channels) Platform.Channels[channel.id] = channel; }
        public void Notify(int id, Notification notification) => Post(id, notification);
        public void Cancel(int id) { lock (Platform.Notifications) Platform.Notifications.RemoveAll(n => n.Id == id); }
        internal static void Post(int id, Notification n) { n.Id = id; lock (Platform.Notifications) { Platform.Notifications.RemoveAll(x => x.Id == id); Platform.Notifications.Add(n); } }
    }

    /// <summary>Keeps the intent; Send() starts it as the system would.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Context context, Intent intent) { Context = context; Intent = intent; }
        internal Context Context { get; }
        public Intent Intent { get; }
        /// <summary>
        /// The requestCode and flags are ignored: each call gives a new PendingIntent, and a
        /// OneShot one can be sent again, unlike Android.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(context, intent);
        internal void Send() => Platform.StartActivity(Context, Intent, -1, null);
    }
}

namespace AndroidX.Core.App
{
    using Android.App;

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new();
            /// <summary>
            /// The channel id is dropped, so a notification for a channel never created is still
            /// kept here; Android 8 and later does not post it.
            /// </summary>
            public Builder(Context context, string channelId) { }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetWhen(long when) => this;
            public Notification Build() => n;
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new();
        public void Notify(int id, Notification notification) => NotificationManager.Post(id, notification);
    }
}

namespace Android.Media
{
    public enum RingtoneType { Notification = 2, All = 7 }
    public static class RingtoneManager { public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant()); }

    /// <summary>Plays nothing.</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        public bool Looping { get; set; }
        public interface IOnPreparedListener : Android.Runtime.IJavaObject { void OnPrepared(MediaPlayer mp); }
    }
}

namespace Android.Media.Audiofx
{
    public sealed class Equalizer : Java.Lang.Object { Equalizer() { } }
}
