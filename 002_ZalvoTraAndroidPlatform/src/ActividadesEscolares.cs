/*
 * Shows a web page for school activities inside a WebView. It builds the start URL from a JWT
 * token, an app code chosen by package name and the current dark-mode state. The WebView, the
 * start URL and the pending file-upload callback are static so the nested client classes can reach
 * them. For a file upload, WebViewChrome stores the page's callback and opens a picker, and
 * OnActivityResult hands back the chosen URIs. OnResume cancels any callback that is still
 * waiting. Permission requests from the page are granted only when the request comes from the
 * start URL's own origin.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.IO;
using Java.Text;
using Java.Util;
using Environment = Android.OS.Environment;
using Uri = Android.Net.Uri;
using Fragment = AndroidX.Fragment.App.Fragment;
using ZalvoTra.ControllerRealm;
using static Android.Provider.MediaStore;
using Android.Graphics;
using System.IO;
using Java.Lang;
using AndroidX.Core.View;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Fragment whose whole screen is one WebView. All of its setup is done in OnCreateView.
    /// </summary>
    public class ActividadesEscolares : Fragment
    {
        const string SECCION = "actividad_escolar";
        public static int INPUT_FILE_REQUEST_CODE = 1;
        public static string EXTRA_FROM_NOTIFICATION = "EXTRA_FROM_NOTIFICATION";
        ZalvoTra.ControllerRealm.VariablesGlobalesController vg;

        Android.Graphics.Color _colorPrincipal;
        Android.Graphics.Color _colorSeleccionado;
        Android.Graphics.Color _colorFooter;

        /// <summary>
        /// Callback used only on the pre-Lollipop branch of OnActivityResult, which takes a single
        /// Uri. It is cleared after one delivery so the page is answered just once.
        /// </summary>
        IValueCallback mUploadMessage;
        /// <summary>
        /// The one pending file-chooser callback, shared with WebViewChrome. Every path that
        /// answers it also sets it to null, so it is never answered twice.
        /// </summary>
        static IValueCallback uploadMessage;
        /// <summary>
        /// Static so that MyDownloadListener can load into it. It holds the WebView of the most
        /// recently created view.
        /// </summary>
        static WebView mWebView;
        /// <summary>
        /// Start URL that EsOrigenPropio compares against. While it is null or empty, every
        /// permission request is denied.
        /// </summary>
        static string urlInicio;
        /// <summary>
        /// Request code that WebViewChrome starts the picker with, and that OnActivityResult
        /// matches on API 21 and later.
        /// </summary>
        public static int REQUEST_SELECT_FILE = 100;
        public static int FILECHOOSER_RESULTCODE = 1;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.actividades_escolares, container, false);
            var controllerTokenAPI = new TokenFenbetorAPIController();
            // The token becomes a query parameter and is masked again in the log line further
            // down.
            var token = controllerTokenAPI.getStringTokenJWT();
            // configuracion webView

            WebView webView = view.FindViewById<WebView>(Resource.Id.web);
            mWebView = webView;

            WebSettings settings = webView.Settings;

            // Cache and viewport settings: the default cache mode with the app cache directory,
            // database storage, and a wide viewport fitted to the screen width.
            settings.SetAppCachePath(Application.Context.CacheDir.AbsolutePath);
            settings.CacheMode = CacheModes.Default;
            settings.DatabaseEnabled = true;
            settings.UseWideViewPort = true;
            settings.LoadWithOverviewMode = true;

            // JavaScript and DOM storage let the page run its scripts and call the "Android"
            // interface added below. File access lets it read file URLs.
            settings.JavaScriptEnabled = true;
            settings.DomStorageEnabled = true;
            settings.AllowFileAccess = true;
            settings.AllowFileAccessFromFileURLs = true;

            // Lets page script open new windows without a user gesture.
            settings.SetSupportMultipleWindows(true);
            settings.SetPluginState(WebSettings.PluginState.On);
            settings.JavaScriptCanOpenWindowsAutomatically = true;
            // Replaces the WebView default with a fixed desktop browser user agent, so the server
            // sees a desktop browser.
            settings.UserAgentString = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/49.0.2623.110 Safari/537.36";

            // si es webview na de labores propia de la app pasar la variable app

                var urlActEscolarController = new ActEscolarController();
                var app = "";
                var package = ((Activity)Activity).PackageName;
                // The two listed package names get "effm", and any other package gets "snm". The
                // value is sent as the app query parameter.
                if (package == "cl.fenbetor.pelrefenfamilia" || package == "com.fenbetor.pelrefenfamilia.huawei")
                {
                    app = "effm";
                }
                else
                {
                    app = "snm";
                }


            // el estado de modo oscuro
            var modoOscuro = "";
            // Masking with NightMask keeps only the night bits. Only NightYes gives "true";
            // NightNo and NightUndefined both give "false".
            var uiModeFlags = Resources.Configuration.UiMode & UiMode.NightMask;
            var esModoOscuro = uiModeFlags == UiMode.NightYes;
            if (esModoOscuro)
                modoOscuro = "true";
            else
                modoOscuro = "false";

            // Example: app "snm", light mode and token "abc" pass
            // "?app=snm&modoOscuro=false&jwtSSOAccessSection=abc" to obtenerUrlActEscolar, which
            // returns the full URL.
            string urlEvaluacion = urlActEscolarController.obtenerUrlActEscolar(
            "?" + "app=" + app + "&" + "modoOscuro=" + modoOscuro + "&" + "jwtSSOAccessSection=" + token
            );
            webView.SetWebViewClient(new HelloWebViewClient());
            webView.SetWebChromeClient(new WebViewChrome(this.Activity));
            webView.EvaluateJavascript("enable();", null);
            // Set before LoadUrl so that permission requests from the first page can already be
            // checked against it.
            urlInicio = urlEvaluacion;
            webView.LoadUrl(urlEvaluacion);
            // string.Replace throws on an empty search string, so an empty or null token logs the
            // URL unchanged. Otherwise every copy of the token is shown as "***".
            System.Console.WriteLine("act_escolar_" + (string.IsNullOrEmpty(token) ? urlEvaluacion : urlEvaluacion?.Replace(token, "***")));
            // Page script can reach this object as the global name "Android".
            webView.AddJavascriptInterface(new JavaScriptInterface(this), "Android");
            webView.SetDownloadListener(new MyDownloadListener(this));

            // Asks for camera and storage access each time the view is created.
            activeTakePhoto();

            return view;
        }
        public override void OnResume()
        {
            Utils.setContextCulture(base.Activity); //necesario para mantener la cultura del teléfono despues de retornar a la actividad
            base.OnResume();

            // A callback still pending at resume got no result through OnActivityResult. Answering
            // it with an empty array tells the page the selection was cancelled and frees the slot
            // for the next chooser.
            if (uploadMessage != null)
            {
                uploadMessage.OnReceiveValue(new Uri[0]);
                uploadMessage = null;
            }
        }

        void activeTakePhoto()
        {
            // Both permissions are requested together when either one is missing. 110 is the
            // request code the activity's permission callback receives.
            if (ContextCompat.CheckSelfPermission(this.Activity, Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted || ContextCompat.CheckSelfPermission(this.Activity, Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this.Activity,
                    new string[] { Android.Manifest.Permission.Camera, Android.Manifest.Permission.WriteExternalStorage }, 110);
            }
        }
        public override void OnActivityResult(int requestCode, int resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);

            // From Lollipop on, ParseResult turns the result code and intent into a Uri array. The
            // older branch takes intent.Data and sends null when the intent is missing or the
            // result is not Ok.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                if (requestCode == REQUEST_SELECT_FILE)
                {
                    if (uploadMessage == null) return;
                    uploadMessage.OnReceiveValue(WebChromeClient.FileChooserParams.ParseResult(resultCode, intent));
                    uploadMessage = null;

                }
            }
            else
            {
                if (requestCode == FILECHOOSER_RESULTCODE)
                {
                    if (mUploadMessage == null) return;
                    Uri result = intent == null || resultCode != (int)Result.Ok ? null : intent.Data;
                    mUploadMessage.OnReceiveValue(result);
                    mUploadMessage = null;
                }
            }
        }

        /// <summary>
        /// Creates an empty file in the public Pictures directory named "JPEG_" + yyyyMMdd_HHmmss +
        /// "_", then a random suffix from CreateTempFile, then ".jpg". An ArgumentNullException is
        /// logged and rethrown.
        /// </summary>
        private static Java.IO.File CreateImageFile()
        {
            try
            {
                string timeStamp = new SimpleDateFormat("yyyyMMdd_HHmmss").Format(new Java.Util.Date());
                string imageFileName = "JPEG_" + timeStamp + "_";
                Java.IO.File storageDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures);
                return Java.IO.File.CreateTempFile(imageFileName, ".jpg", storageDir);
            }
            catch (ArgumentNullException)
            {
                System.Console.WriteLine("CreateImageFile: 1");
                throw;
            }
        }

        /// <summary>
        /// Sends WebView downloads back into the page instead of to a system downloader.
        /// </summary>
        public class MyDownloadListener : Java.Lang.Object, IDownloadListener
        {

            ActividadesEscolares actividadesEscolares;
            public MyDownloadListener(ActividadesEscolares actividadesEscolares)
            {
                this.actividadesEscolares = actividadesEscolares;
            }

            public void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
            {
               // Loads the URL that GetBase64StringFromBlobUrl returns for the download URL into
               // the static mWebView, not through the stored fragment.
               mWebView.LoadUrl(JavaScriptInterface.GetBase64StringFromBlobUrl(url));
                System.Console.WriteLine("MyDownloadListener::GetBase64StringFromBlobUrl:: " + JavaScriptInterface.GetBase64StringFromBlobUrl(url));
                System.Console.WriteLine("MyDownloadListener::url:: " + url);
                System.Console.WriteLine("MyDownloadListener::userAgent:: " + userAgent);
                System.Console.WriteLine("MyDownloadListener::contentDisposition:: " + contentDisposition);
                System.Console.WriteLine("MyDownloadListener::mimetype:: " + mimetype);
                System.Console.WriteLine("MyDownloadListener::contentLength:: " + contentLength.ToString());
            }
        }

        /// <summary>
        /// Handles the page's file chooser, permission requests and console output. It starts the
        /// picker through the activity it is given.
        /// </summary>
        public class WebViewChrome : WebChromeClient
        {
            private Activity context;
            public WebViewChrome(Activity context)
            {
                this.context = context;
            }
            public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, WebChromeClient.FileChooserParams fileChooserParams)
            {

                // Double check that we don't have any existing callbacks

                if (uploadMessage != null)
                {
                    uploadMessage.OnReceiveValue(new Uri[0]);
                    uploadMessage = null;
                }


                uploadMessage = filePathCallback;

                // Multiple selection is added to the intent whatever mode the page asked for. The
                // picker is started on the activity with REQUEST_SELECT_FILE.
                var intent = fileChooserParams.CreateIntent();
                try
                {
                    intent.PutExtra(Intent.ExtraAllowMultiple, true);
                    context.StartActivityForResult(intent, REQUEST_SELECT_FILE);
                }
                catch (ActivityNotFoundException)
                {
                    // No app can handle the picker intent. The callback is cleared and false tells
                    // the WebView the chooser was not shown.
                    uploadMessage = null;

                    return false;
                }
                return true;
            }

            public override void OnPermissionRequest(PermissionRequest request)
            {

                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                {
                    // Every requested resource is granted only for the start URL's own origin. Any
                    // other origin is denied.
                    if (EsOrigenPropio(request.Origin))
                        request.Grant(request.GetResources());
                    else
                        request.Deny();
                }
            }

            private static bool EsOrigenPropio(Uri origen)
            {
                if (origen == null || string.IsNullOrEmpty(urlInicio))
                    return false;
                var inicio = Uri.Parse(urlInicio);
                return string.Equals(origen.Scheme, inicio.Scheme, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(origen.Host, inicio.Host, StringComparison.OrdinalIgnoreCase)
                    && origen.Port == inicio.Port;
            }


            /// <summary>
            /// Copies page console messages to the app console. Returning true marks them as
            /// handled.
            /// </summary>
            public override bool OnConsoleMessage(ConsoleMessage consoleMessage)
            {

                System.Console.WriteLine(consoleMessage.Message() ?? "");
                return true;
            }
        }
        /// <summary>
        /// Parses the look-and-feel hex colors into the three color fields. An invalid hex string
        /// makes ParseColor throw.
        /// </summary>
        void SetCustomColors()
        {
            var LookAndFeel = LookAndFeelUtils.GenerateLookAndFeel(this.Activity);
            var colorPrincipal = Android.Graphics.Color.ParseColor(LookAndFeel.PrincipalHexColor);
            var colorSeleccionado = Android.Graphics.Color.ParseColor(LookAndFeel.SelectedHexColor);
            var colorFooter = Android.Graphics.Color.ParseColor(LookAndFeel.DarkHexColor);

            _colorPrincipal = colorPrincipal;
            _colorFooter = colorFooter;
            _colorSeleccionado = colorSeleccionado;
        }

    }

}
