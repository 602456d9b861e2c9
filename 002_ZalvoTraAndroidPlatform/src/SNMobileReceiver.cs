using System.Net.Http;
using System.Net.Http.Headers;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Widget;
using Firebase;
using Firebase.Iid;
using Android.OS;
using Android.Util;
using Firebase.Messaging;
using Android.Preferences;
using System;

namespace ZalvoTra.AndroidPlatform
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class SNMobileReceiver : BroadcastReceiver
	{
		/// <summary>
		/// Shows the FCM token in a toast only for the "RegistrationSuccess" action. A null action
		/// would throw on Equals.
		/// </summary>
		public override void OnReceive(Context context, Intent intent)
		{
			if (intent.Action.Equals("RegistrationSuccess"))
			{
				var token = intent.GetStringExtra("token");
				Toast.MakeText(context, "FCM token: " + token, ToastLength.Long).Show();
			}
			var user = intent.GetStringExtra("key");
		}
	}

	[Service(Exported = false), IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
	class MyInstanceIDListenerService : FirebaseInstanceIdService
	{
		const string TAG = "MyFirebaseIIDService";
		private static readonly object locker = new object();

		public override void OnTokenRefresh()
        {
			// Get updated InstanceID token.
			try
			{
				Android.Util.Log.Info("RegistrationIntentService", "Calling InstanceID.GetToken");
				// Make sure only one token request is performed at a time
				lock(locker)
				{
					var refreshedToken = Firebase.Iid.FirebaseInstanceId.Instance.Token;
					Log.Debug(TAG, "Refreshed token received");

					// This intent is built but never broadcast, so SNMobileReceiver does not
					// receive it from here.
					var registrationComplete = new Intent("RegistrationSuccess");
					registrationComplete.PutExtra("token", refreshedToken);

					Android.Util.Log.Info("RegistrationIntentService", "FCM Registration Token received");
					// Apply writes the token to shared preferences asynchronously under
					// "device_token"; a null token is stored as null.
					PreferenceManager.GetDefaultSharedPreferences(this).Edit().PutString("device_token", refreshedToken).Apply();

				}
			}
			catch (Exception ex)
			{
				// If an exception happens while fetching the FCM token it means
				// that we currently have no token. But this doesn't stop the app 
				// from working, so don't throw the exception to the caller
				Android.Util.Log.Debug("RegistrationIntentService", "Failed to get a registration token");
			}
		}


	}
}
