// Stand-in for the Android platform (Firebase, Google Play services, Google sign-in): no Google service exists here; the host supplies tokens, pushes and accounts.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using StandIn;

namespace Firebase
{
    public sealed class FirebaseApp : Java.Lang.Object
    {
        static FirebaseApp instance;
        public static FirebaseApp InitializeApp(Context context) => instance ??= new FirebaseApp();
    }
}

namespace Firebase.Iid
{
    public sealed class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new();
        /// <summary>StandIn.Platform.PushToken (a stable generated one unless the host sets it).</summary>
        public string Token => Platform.PushToken;
    }

    public abstract class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh() { }
    }
}

namespace Firebase.Messaging
{
    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new();
        public Android.Gms.Tasks.Task SubscribeToTopic(string topic) { lock (Platform.Topics) Platform.Topics.Add(topic); return new Android.Gms.Tasks.Task(); }
    }

    public abstract class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
    }

    public sealed class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;
        internal RemoteMessage(string from, IDictionary<string, string> data, Notification notification) { From = from; Data = data; this.notification = notification; }
        public string From { get; }
        public IDictionary<string, string> Data { get; }
        public Notification GetNotification() => notification;
        public sealed class Notification : Java.Lang.Object
        {
            internal Notification(string body) { Body = body; }
                public string Body { get; }
        }
    }
}

namespace Firebase.Analytics
{
    /// <summary>Logged events go to StandIn.Platform.AnalyticsEvents.</summary>
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        public static FirebaseAnalytics GetInstance(Context context) => new();
        public void LogEvent(string name, Bundle parameters) { lock (Platform.AnalyticsEvents) Platform.AnalyticsEvents.Add((name, parameters)); }
        /// <summary>
        /// The flag is ignored, so events are still recorded after passing false, unlike Firebase.
        /// </summary>
        public void SetAnalyticsCollectionEnabled(bool enabled) { }
        public void SetCurrentScreen(Android.App.Activity activity, string screenName, string screenClassOverride) { lock (Platform.AnalyticsEvents) Platform.AnalyticsEvents.Add(("screen_view:" + screenName, null)); }
    }
}

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object { }
}

namespace Android.Gms.Common
{
    public sealed class ConnectionResult : Java.Lang.Object { public const int Success = 0, ServiceMissing = 1; }
    /// <summary>Play services are always there.</summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new();
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        /// <summary>
        /// Always false in this stub; Play services treat codes such as SERVICE_MISSING as
        /// resolvable by the user.
        /// </summary>
        public bool IsUserResolvableError(int errorCode) => false;
        /// <summary>
        /// Any nonzero code gives SERVICE_MISSING here, where Play services names each code.
        /// </summary>
        public string GetErrorString(int errorCode) => errorCode == 0 ? "SUCCESS" : "SERVICE_MISSING";
    }
}

namespace Android.Gms.Common.Apis
{
    public interface IResult : Android.Runtime.IJavaObject { Statuses Status { get; } }
    public interface IResultCallback : Android.Runtime.IJavaObject { void OnResult(Java.Lang.Object result); }
    public sealed class Statuses : Java.Lang.Object
    {
        internal Statuses(int code) { StatusCode = code; }
        internal int StatusCode { get; }
        public bool IsSuccess => StatusCode == 0;
        public string StatusMessage => IsSuccess ? "Success" : "Sign in cancelled";
    }
}

namespace Android.Gms.Auth.Api.SignIn
{
    /// <summary>Succeeds with StandIn.Platform.GoogleAccount when the host set one.</summary>
    public sealed class GoogleSignInResult : Java.Lang.Object, Android.Gms.Common.Apis.IResult
    {
        public bool IsSuccess => Platform.GoogleAccount != null;
        public Android.Gms.Common.Apis.Statuses Status => new(IsSuccess ? 0 : 12501);
        public GoogleSignInAccount SignInAccount => IsSuccess ? new GoogleSignInAccount(Platform.GoogleAccount) : null;
    }

    public sealed class GoogleSignInAccount : Java.Lang.Object
    {
        internal GoogleSignInAccount(string email) { Email = email; }
        public string Email { get; }
    }
}
