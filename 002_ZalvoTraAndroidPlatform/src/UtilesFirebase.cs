/*
 * Reports a screen view to Firebase Analytics: turns collection on, logs an event named after the
 * screen with that name under "Imagen", and sets the current screen for the given activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Firebase.Analytics;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Logs the screen a user opens to Firebase Analytics, as MapasDeAprendizajeFragment does.
    /// </summary>
    public class UtilesFirebase
    {
        public void trackFirebaseAnalytics(Context context, Activity activity, string screenName)
        {
            FirebaseAnalytics firebaseAnalytics = FirebaseAnalytics.GetInstance(context);
            firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
            Bundle bundle = new Bundle();
            bundle.PutString("Imagen", screenName);
            firebaseAnalytics.LogEvent(screenName, bundle);
            firebaseAnalytics.SetCurrentScreen(activity, screenName, null);
        }
    }
}
