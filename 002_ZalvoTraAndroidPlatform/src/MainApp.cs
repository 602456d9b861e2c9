/*
 * Registers the Android application class, which logs when the app is created and hands out the
 * application-wide context through a static helper.
 */
using System;
using Android.App;
using Android.Runtime;
using AndroidX.Core.Content;
using Firebase.Messaging;
using Android.Content;


namespace ZalvoTra.AndroidPlatform
{
	[Application]
	public class MainApp : Application
	{
		public static string OS= "android";

		private static string PROPERTY_ID = "UA-00000000-0";

		public static int GENERAL_TRACKER = 0;

		/// <summary>
		/// Xamarin.Android calls this handle-and-ownership constructor to wrap the Java-side
		/// application object; it only passes both to the base.
		/// </summary>
		public MainApp(IntPtr javaReference, JniHandleOwnership transfer)
		: base(javaReference, transfer)
		{
		}

		public override void OnCreate()
		{
            System.Console.WriteLine("MainApp::OnCreate:: Se crea App");
            base.OnCreate();
            
		}

        public static Context getAppContext()
        {
            // This is the application-level context, not an activity's, so it stays valid outside
            // any activity.
            return Application.Context;
        }
        

        public enum TrackerName
        {
            APP_TRACKER,

            GLOBAL_TRACKER,

            ECOMMERCE_TRACKER,
        };
    }
}
