/*
 * Loads the school's news page in a WebView and opens files that are linked from it. OnCreateView
 * takes the URL from a stored news row, or else from the menu's school. It then either loads that
 * URL behind the loading indicator or shows the empty message. NoticiasWebViewClient keeps page
 * links inside the WebView and sends file links to MostrarArchivo on a thread-pool thread.
 * MostrarArchivo downloads the file through NoticiasController, then returns to the UI thread to
 * share it with a viewer app through FileProvider and an ActionView intent.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using Com.Airbnb.Lottie;
using ZalvoTra.AL;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Section 1004: the school's news page (Colegio.UrlNoticia from the main menu) in a WebView.
    /// A link to a file in a news item is downloaded with NoticiasController.descargarArchivo and
    /// handed to a viewer app.
    /// </summary>
    public class Noticias : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// SECCION and PANTALLA identify this screen to EstadisticasController, which records a
        /// statistic each time the view is created.
        /// </summary>
        private const string SECCION = "noticias";
        private const string PANTALLA = "principal";
        private const string screenName = "Modulo_Noticias";

        private NoticiasController dataLayer;
        /// <summary>
        /// Captured in OnCreateView so that MostrarArchivo, running on a worker thread, can post
        /// back with RunOnUiThread.
        /// </summary>
        private Activity _activity;
        private Context _thiscontext;
        private LinearLayout linearLayoutNoticias;
        private LinearLayout contenedor;
        private WebView webView;
        private TextView emptyNoticias;
        private LottieAnimationView loadingIndicator;
        private LinearLayout linearLayoutLoadingIndicator;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Taken from the container; SetColores reads its PackageName, so it has to be set
            // before that call.
            _thiscontext = container.Context;
            _activity = Activity;

            View rootView = inflater.Inflate(Resource.Layout.fragment_noticias, container, false);
            linearLayoutNoticias = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutNoticias);
            contenedor = rootView.FindViewById<LinearLayout>(Resource.Id.contenedorNoticias);
            webView = rootView.FindViewById<WebView>(Resource.Id.webViewNoticias);
            emptyNoticias = rootView.FindViewById<TextView>(Resource.Id.empty_noticias);
            loadingIndicator = rootView.FindViewById<LottieAnimationView>(Resource.Id.loading_indicator);
            linearLayoutLoadingIndicator = rootView.FindViewById<LinearLayout>(Resource.Id.linearlayout_loading_indicator_noticias);

            SetColores();

            dataLayer = new NoticiasController();
            new EstadisticasController().registrarEstadistica(SECCION, PANTALLA);

            WebSettings webSettings = webView.Settings;
            webSettings.JavaScriptEnabled = true;
            webSettings.DomStorageEnabled = true;
            // The client keeps a reference to this fragment so it can call ShowLoading and
            // MostrarArchivo.
            webView.SetWebViewClient(new NoticiasWebViewClient(this));

            // A stored news row wins over the menu's URL; no code fills that table today.
            ZalvoTra.Noticias noticiaGuardada = dataLayer.getNoticia();
            // If the menu's getColegio returns null, the ?. yields a null URL and the screen shows
            // the empty state.
            string url = noticiaGuardada != null && !string.IsNullOrEmpty(noticiaGuardada.Url_Noticia) ? noticiaGuardada.Url_Noticia : new MenuController().getColegio()?.UrlNoticia;

            if (string.IsNullOrEmpty(url))
            {
                contenedor.Visibility = ViewStates.Gone;
                emptyNoticias.Visibility = ViewStates.Visible;
            }
            else
            {
                // The indicator is shown before LoadUrl, and the client's OnPageFinished hides it.
                ShowLoading(true);
                webView.LoadUrl(url);
            }

            return rootView;
        }

        public override void OnResume()
        {
            Utils.setContextCulture(Activity);
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(_thiscontext, Activity, screenName);
        }

        /// <summary>
        /// Pages stay in the WebView; a link whose extension names a non-HTML type is a news file.
        /// </summary>
        public class NoticiasWebViewClient : WebViewClient
        {
            Noticias ct;

            public NoticiasWebViewClient(Noticias ct)
            {
                this.ct = ct;
            }

            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                string url = request.Url.ToString();
                // The type comes only from the URL's extension: ".../boletin.pdf" gives
                // "application/pdf" and is treated as a file, while ".../noticia" has no
                // extension, gives null and loads as a page.
                string mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(MimeTypeMap.GetFileExtensionFromUrl(url));
                if (mimeType == null || mimeType == "text/html")
                {
                    // Returning false lets the WebView load the page itself.
                    return false;
                }
                // The download runs off the UI thread, and returning true stops the WebView from
                // navigating to the link.
                ThreadPool.QueueUserWorkItem(o => ct.MostrarArchivo(url));
                return true;
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                // Hides the indicator each time a page finishes loading.
                ct.ShowLoading(false);
            }
        }

        private void MostrarArchivo(string url)
        {
            // This method runs on a thread-pool thread, so every view change is posted to the UI
            // thread.
            _activity.RunOnUiThread(() => ShowLoading(true));
            string path = null;
            try
            {
                // A DataLayerException shows the disconnection toast; a null path returned without
                // an exception shows the download error further below.
                path = dataLayer.descargarArchivo(url);
            }
            catch (DataLayerException)
            {
                _activity.RunOnUiThread(() =>
                {
                    ShowLoading(false);
                    Toast.MakeText(_activity, Resource.String.mensaje_desconexion, ToastLength.Long).Show();
                });
                return;
            }

            _activity.RunOnUiThread(() =>
            {
                ShowLoading(false);
                if (path == null)
                {
                    Toast.MakeText(_activity, Resource.String.noticias_error_descarga, ToastLength.Long).Show();
                    return;
                }

                // The file is shared through the FileProvider whose authority is the package name
                // plus the fixed suffix; that string has to match the provider declared for the
                // app.
                Android.Net.Uri uri = FileProvider.GetUriForFile(_activity, _activity.ApplicationContext.PackageName + ".cl.fenbetor.SchoolNet_Mobile", new Java.IO.File(path));
                // The type is worked out again from the downloaded file's own extension.
                string mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(MimeTypeMap.GetFileExtensionFromUrl(path));

                Intent intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(uri, mimeType);
                // Grants the viewer app read access to this one URI.
                intent.SetFlags(ActivityFlags.GrantReadUriPermission);
                try
                {
                    StartActivity(intent);
                }
                catch (ActivityNotFoundException)
                {
                    // Shown when no installed app can open this type.
                    Toast.MakeText(_activity, Resource.String.sin_app_para_abrir_archivo, ToastLength.Long).Show();
                }
            });
        }

        /// <summary>
        /// The indicator shows above the page, which stays visible while it loads.
        /// </summary>
        private void ShowLoading(bool show)
        {
            // The animation and its container are shown and hidden together.
            loadingIndicator.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
            linearLayoutLoadingIndicator.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
        }

        private void SetColores()
        {
            // The package names are compared here as string literals rather than through EnumApp.
            switch (_thiscontext.PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    linearLayoutNoticias.SetBackgroundColor(Resources.GetColor(Resource.Color.mainLayoutBackgroundEffm));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorPrimaryEffm)));
                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    loadingIndicator.Loop(true);
                    break;
                default:
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.picker_colorPrimary)));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.Loop(true);
                    if (LookAndFeelController.showCustoColors())
                    {
                        var laf = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);
                        linearLayoutLoadingIndicator.SetBackgroundColor(Color.ParseColor(laf.PrincipalHexColor));
                        loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
                        // A RepeatCount of -1 repeats the custom animation without end, as
                        // Loop(true) does for the other animations.
                        loadingIndicator.RepeatCount = -1;
                    }
                    break;
            }
        }
    }
}
