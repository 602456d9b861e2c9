/*
 * Launcher activity shown at startup and for view links with its declared scheme. OnCreate sets
 * theme and night mode, builds package-specific splash visuals, creates the dependency container
 * and notification channel, initializes Firebase and reads the stored session. Each OnResume
 * registers the broadcast receiver and runs init, which rereads the session after a database
 * version update and, after a five-second wait, opens the container activity when the session may
 * start or the login screen otherwise. OnPause unregisters the receiver, and NoHistory keeps the
 * activity off the back stack once left.
 */
using System;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using Android.OS;
using Android.Content.PM;
using Android.Util;
using Android.Views;
using Android.Widget;
using ZalvoTra;
using ZalvoTra.AL;
using Android.Gms.Common;
using Firebase;
using Com.Airbnb.Lottie;
using AndroidX.LocalBroadcastManager.Content;

namespace ZalvoTra.AndroidPlatform
{
    [Activity(
        Theme = "@style/ThemeSchoolNetSplash",
        MainLauncher = true,
        NoHistory = true,
        ScreenOrientation = ScreenOrientation.Portrait
    )]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
        DataScheme = "schoolnet", DataHost = "*")]
    public class SplashActivity : AppCompatActivity
    {
        // Channel id passed to CreateNotificationChannel.
        internal static readonly string CHANNEL_ID = "my_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;
        TokenFenbetorAPIController tokenFenbetorAPIController;
        BeneficioColegioController beneficioColegioController;
        CloudConfiguracionController cloudConfiguracionController;
        Usuario us;
        SNMobileReceiver mRegistrationBroadcastReceiver;
        const string TAG = "SplashActivity";
        LoginController loginController;

        private RelativeLayout relativeLayoutBackground;
        private LottieAnimationView animationSplashView;
        private ImageView imageSplash;
        private ImageView logo2;

        // SetTema runs before base.OnCreate so the chosen theme applies when the window is
        // created.
        protected override void OnCreate(Bundle bundle)
        {
            System.Console.WriteLine("SplashActivity::OnCreate:: Comienza la app");
            SetTema();
            base.OnCreate(bundle);

            // Only the three listed values change the night mode; any other stored value leaves
            // the current default untouched.
            ISharedPreferences sharedPref = GetSharedPreferences("datos_aspecto", FileCreationMode.Private);
            string aspecto = sharedPref.GetString("aspecto", "default");

            switch (aspecto)
            {
                case "claro":
                    AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
                    break;
                case "oscuro":
                    AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightYes;
                    break;
                case "default":
                    AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightFollowSystem;
                    break;
            }

            // loadSplash must follow SetContentView because it looks up views from this layout.
            SetContentView(Resource.Layout.activity_splash);
            this.loadSplash();

            mRegistrationBroadcastReceiver = new SNMobileReceiver();

            // A new dependency container is built and stored in the static AppContainer.Container
            // on each OnCreate.
            AppContainer.Container = new Setup().CreateContainer();//Inicializar contenedor de dependencias

            // The link authority is only logged; it does not affect where startup leads.
            var uri = this.Intent?.Data?.EncodedAuthority;

            if (uri != null)
            {
                Log.Debug(TAG, "data: " + uri);
            }

            // Each extra is logged by key, read as a string.
            if (this.Intent.Extras != null)
            {
                foreach (var key in this.Intent.Extras.KeySet())
                {
                    var value = this.Intent.Extras.GetString(key);
                    Log.Debug(TAG, "Key: {0} Value: {1}", key, value);
                }
            }

            // Availability is only logged; startup continues whether or not Play services are
            // present.
            IsPlayServicesAvailable();
            CreateNotificationChannel();
            FirebaseApp.InitializeApp(this);

            System.Console.WriteLine("PASA POR ACA 0");

            // This session may be replaced in init when a version update is detected.
            us = LoginController.Instance.getSession();
        }

        private void init()
        {

            // When onUpdateVersion reports an update, the session is read again so routing uses
            // the updated stored user.
            if (Utils.onUpdateVersion(this))
            {
                System.Console.WriteLine("SplashActivity::OnCreate:: Se actualizó bbdd, es necesario actualizar usuario");
                us = null;
                us = LoginController.Instance.getSession();
            }

            tokenFenbetorAPIController = new TokenFenbetorAPIController();

            // A null session and a session that may not start both lead to the login screen.
            if (us != null)
            {
                if (us.PuedeIniciarSesion())
                {
                    System.Console.WriteLine("PASA POR EL CONTAINER");
                    VideoFinaliza(1);
                }
                else
                {
                    System.Console.WriteLine("PASA POR EL LOGIN");
                    VideoFinaliza(2);
                }
            }
            else
            {
                System.Console.WriteLine("PASA POR EL LOGIN No habia una sesion abierta");
                VideoFinaliza(2);
            }
        }

        // Returns true only for ConnectionResult.Success; other codes log the library's error text
        // when user-resolvable, or a not-supported message, and return false.
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode)) System.Console.WriteLine(GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                {
                    System.Console.WriteLine("Sorry, this device is not supported");
                }
                return false;
            }
            else
            {
                System.Console.WriteLine("Google Play Services is available.");
                return true;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The receiver gets RegistrationSuccess local broadcasts only between OnResume and
            // OnPause; init runs on every resume, so routing restarts when the activity returns.
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(mRegistrationBroadcastReceiver, new IntentFilter("RegistrationSuccess"));
            this.init();
            System.Console.WriteLine("SplashActivity::OnResume:: ....");
        }

        protected override void OnPause()
        {
            base.OnPause();
            LocalBroadcastManager.GetInstance(this).UnregisterReceiver(mRegistrationBroadcastReceiver);
            System.Console.WriteLine("SplashActivity::OnPause:: ....");
        }

        void CreateNotificationChannel()
        {
            // Notification channels exist from API 26, so earlier versions skip creation.
            if ((int)Build.VERSION.SdkInt < 26)
            {
                return;
            }

            var channel = new NotificationChannel(CHANNEL_ID, "Cloud Notifications", NotificationImportance.Default)
            {
                Description = "Firebase or HMS Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        // async void: waits 5000 ms and then starts ContainerActivity for 1 or Login for any other
        // value, but only when the splash animation is not running at call time; otherwise nothing
        // is started.
        private async void VideoFinaliza(int tipoActivity)
        {
            System.Console.WriteLine("SplashActivity::VideoFinaliza:: tipoActivity: " + tipoActivity);
            if (!animationSplashView.IsAnimating)
            {
                System.Console.WriteLine("SplashActivity::VideoFinaliza:: Terminó animación ");
                await Task.Delay(5000);

                if (tipoActivity == 1)
                {
                    this.StartActivity(typeof(ContainerActivity));
                }
                else
                {
                    this.StartActivity(typeof(Login));
                }
            }
        }

        // Views are looked up first, then package-specific visuals replace the Lottie animation
        // with a static image; the first package and unlisted ones keep the layout as inflated.
        private void loadSplash()
        {
            relativeLayoutBackground = FindViewById<RelativeLayout>(Resource.Id.relative_background);
            animationSplashView = FindViewById<LottieAnimationView>(Resource.Id.splash_animation);
            imageSplash = FindViewById<ImageView>(Resource.Id.imageSplash);
            logo2 = FindViewById<ImageView>(Resource.Id.logo2);

            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    break;
                case "com.fenbetor.pelrefenfamilia.huawei":
                case "cl.fenbetor.pelrefenfamilia":
                    relativeLayoutBackground.SetBackgroundColor(this.Resources.GetColor(Resource.Color.colorBackground));
                    animationSplashView.Visibility = ViewStates.Gone;
                    imageSplash.Background = this.GetDrawable(Resource.Drawable.pelrefen_splash);
                    imageSplash.Visibility = ViewStates.Visible;
                    break;
                case "cl.fenbetor.Fenritro_Digital":
                case "com.fenbetor.Fenritro_Digital.huawei":
                    animationSplashView.Visibility = ViewStates.Gone;
                    imageSplash.Background = this.GetDrawable(Resource.Drawable.splash);
                    imageSplash.Visibility = ViewStates.Visible;
                    break;
                case "cl.fenbetor.VelteDor":
                case "com.fenbetor.VelteDor.huawei":
                    animationSplashView.Visibility = ViewStates.Gone;
                    imageSplash.Background = this.GetDrawable(Resource.Drawable.splash_veltedor);
                    imageSplash.Visibility = ViewStates.Visible;
                    // This package also hides the second logo.
                    logo2.Visibility = ViewStates.Gone;
                    break;
            }
        }

        // One package group gets its own theme; every other package name, listed or not, gets
        // MyTheme_.
        private void SetTema()
        {
            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    this.SetTheme(Resource.Style.MyTheme_);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    this.SetTheme(Resource.Style.DefaultPelrefenTheme);
                    break;
                default:
                    this.SetTheme(Resource.Style.MyTheme_);
                    break;
            }
        }
    }
}
