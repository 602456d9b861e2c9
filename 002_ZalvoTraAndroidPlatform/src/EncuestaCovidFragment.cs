/*
 * Shows a survey web page inside a fragment. It reads a JWT, picks a bundle code from the package
 * name, and reads a dark-mode flag. It appends all three to a base URL from
 * EncuestaCovidController and loads the result in a WebView with scripts enabled.
 * HelloWebViewClient keeps link navigation inside the view. SetColores fills color fields for the
 * SNM package, optionally from look-and-feel settings.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Content;
using AndroidX.Fragment.App;
using Android.Webkit;
using Android.Graphics;
using ZalvoTra.ControllerRealm;
using VariablesGlobalesController = ZalvoTra.ControllerRealm.VariablesGlobalesController;

namespace ZalvoTra.AndroidPlatform
{
    public class EncuestaCovidFragment : AndroidX.Fragment.App.Fragment
    {
        VariablesGlobalesController vg;

        const string SECCION = "encuesta_covid";
        Context _thisContext;
        Color _colorPrincipal;
        Color _colorSeleccionado;
        Color _colorFooter;
        WebView mWebView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The context is read from container, so a null container would throw here. The stored
            // context is later used for package checks in SetColores.
            this._thisContext = container.Context;

            View view = inflater.Inflate(Resource.Layout.fragment_encuesta_covid, container, false);

            string token = new TokenFenbetorAPIController().getStringTokenJWT();

            WebView webView = view.FindViewById<WebView>(Resource.Id.webView_Encuesta_Covid);
            WebSettings webSettings = webView.Settings;
            // These settings let the loaded page run scripts, use DOM storage and open windows
            // from script.
            webSettings.JavaScriptEnabled = true;
            webSettings.DomStorageEnabled = true;
            webSettings.JavaScriptCanOpenWindowsAutomatically = true;

            SetColores();

            string bundle = string.Empty;
            string packageName = _thisContext.PackageName;
            // Only the two pelrefenfamilia packages send "effm". Every other package, including
            // unknown ones, sends "snm".
            if (packageName == "cl.fenbetor.pelrefenfamilia" || packageName == "com.fenbetor.pelrefenfamilia.huawei")
            {
                bundle = "effm";
            }
            else
            {
                bundle = "snm";
            }

            // The page receives the text "true" or "false". Any night mode other than NightYes is
            // sent as "false".
            string modoOscuro = string.Empty;
            if ((Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightYes)
            {
                modoOscuro = "true";
            }
            else
            {
                modoOscuro = "false";
            }

            EncuestaCovidController controller = new EncuestaCovidController();
            // The bundle code is appended to the controller's URL with no separator, so that URL
            // must end where a value can follow directly. For example, a base ending in "=" gives
            // "...=snm&modoOscuro=false".
            string urlSinToken = controller.obtenerUrlEncuestaCovid() + bundle + "&modoOscuro=" + modoOscuro;
            // The token is appended last as jwtSSOAccessSection. Only urlSinToken, which lacks the
            // token, is written to the console.
            string url = urlSinToken + "&jwtSSOAccessSection=" + token;

            System.Console.WriteLine("EncuestaCovidFragment::OnCreateView:: " + urlSinToken);
            webView.SetWebViewClient(new HelloWebViewClient());
            webView.LoadUrl(url);

            System.Console.WriteLine("act_escolar_" + urlSinToken);
            return view;
        }

        public override void OnResume()
        {
            Utils.setContextCulture(Activity);
            base.OnResume();
        }

        /// <summary>
        /// Keeps navigation inside the WebView: each requested URL is loaded into the same view and
        /// false is returned, so no external browser opens.
        /// </summary>
        public class HelloWebViewClient : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                view.LoadUrl(request.Url.ToString());
                return false;
            }
        }

        /// <summary>
        /// Applies a wider set of WebView defaults: wide viewport with overview mode, scripts, DOM
        /// storage, content debugging on API 19 and above, and the in-view navigation client on
        /// mWebView.
        /// </summary>
        [Android.Annotation.TargetApi(Value = 11)]
        void SetUpWebViewDefaults(WebView webView)
        {
            // Enable Javascript
            WebSettings webSettings = webView.Settings;
            webSettings.JavaScriptEnabled = true;
            webSettings.UseWideViewPort = true;
            webSettings.LoadWithOverviewMode = true;
            webSettings.DomStorageEnabled = true;
            webSettings.JavaScriptCanOpenWindowsAutomatically = true;

            if ((int)Android.OS.Build.VERSION.SdkInt >= 19)
            {
                WebView.SetWebContentsDebuggingEnabled(true);
            }

            // Force links and redirects to open in the WebView instead of in a browser
            mWebView.SetWebViewClient(new HelloWebViewClient());
        }

        /// <summary>
        /// Only the SNM package fills the three color fields. For any other package they keep their
        /// default Color value. SetCustomColors may then overwrite all three.
        /// </summary>
        void SetColores()
        {
            if (_thisContext.PackageName == "cl.fenbetor.SchoolNet_Mobile")
            {
                _colorPrincipal = Resources.GetColor(Resource.Color.colorPrincipalSNM);
                _colorFooter = Resources.GetColor(Resource.Color.background_footer_snm);
                _colorSeleccionado = Resources.GetColor(Resource.Color.footer_texto_seleccionado_snm);
                if (LookAndFeelController.showCustoColors()) SetCustomColors();
            }
        }

        /// <summary>
        /// Parses the primary, selected and dark hex colors. The footer color takes the dark value.
        /// Color.ParseColor throws on a malformed hex string.
        /// </summary>
        void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors lookAndFeelColors = LookAndFeelUtils.GenerateLookAndFeel(_thisContext);
            Color colorP = Color.ParseColor(lookAndFeelColors.PrincipalHexColor);
            Color colorSel = Color.ParseColor(lookAndFeelColors.SelectedHexColor);
            Color colorD = Color.ParseColor(lookAndFeelColors.DarkHexColor);

            _colorPrincipal = colorP;
            _colorFooter = colorD;
            _colorSeleccionado = colorSel;
        }
    }
}
