/*
 * Shows a payment page in a portrait WebView under a themed toolbar. OnCreate applies the theme,
 * inflates the layout and colours the views by package name, then queues cargaDatos. cargaDatos
 * reads the "UrlInvocacion" extra and loads that URL, or a localized error page, on the UI thread.
 * Leaving with the back key returns Ok with MUST_RELOAD, while the toolbar arrow finishes with no
 * result. Every stop wipes all cookies and the WebView cache.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Android.Content.PM;
using Newtonsoft.Json.Linq;
using System.Threading;
using Android.Net;
using Android.Widget;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace ZalvoTra.AndroidPlatform
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ECPaymentWebViewActivity : AppCompatActivity
    {


        /// <summary>
        /// Both views are set in OnCreate before cargaDatos is queued, so the UI-thread callback
        /// and OnStop can use them.
        /// </summary>
        WebView ec_payment_webview;
        LinearLayout ll_extweb_animation_loading;
        protected override void OnCreate(Bundle savedInstanceState)
        {
  

            // The theme has to be applied before base.OnCreate and SetContentView so the inflated
            // layout picks up its styles.
            this.SetTema();
            base.OnCreate(savedInstanceState);
            SetContentView(ZalvoTra.AndroidPlatform.Resource.Layout.ec_payment_webview_fragment);
            ZalvoTra.AndroidPlatform.Utils.setContextCulture(this);

            this.ec_payment_webview = FindViewById<WebView>(ZalvoTra.AndroidPlatform.Resource.Id.ec_payment_webview);
            this.ll_extweb_animation_loading = FindViewById<LinearLayout>(ZalvoTra.AndroidPlatform.Resource.Id.ll_extweb_animation_loading);


            Toolbar mToolbar = FindViewById<Toolbar>(ZalvoTra.AndroidPlatform.Resource.Id.ec_webpayment_toolbar);

            this.Toolbar(mToolbar);
            // This must follow the lookup of the loading panel, because SetColores paints that
            // panel as well as the toolbar.
            this.SetColores(mToolbar);

            // cargaDatos only reads the intent on the pool thread and passes all WebView work to
            // RunOnUiThread, since a WebView must be used on the UI thread.
            System.Threading.ThreadPool.QueueUserWorkItem(o => cargaDatos());

        }

        protected override void OnResume()
        {
            base.OnResume();
        }
        public override void OnBackPressed()
        {
            // The intent carries only MUST_RELOAD=true with Result.Ok, so the caller knows to
            // refresh.
            Intent intent = new Intent();
            intent.PutExtra(ExtracurricularesResumenCompra.MUST_RELOAD, true);
            SetResult(Result.Ok, intent);
            Finish();
        }
        private void Toolbar(Toolbar mToolbar)
        {
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(ZalvoTra.AndroidPlatform.Resource.Drawable.chevron_left);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }
        protected override void OnStop()
        {
            // Build.VERSION.Sdk is the API level as a string, such as "21", so it is parsed before
            // the comparison.
            if (Convert.ToInt32(Android.OS.Build.VERSION.Sdk) >= 21)
            {
                // CookieManager.Instance is shared by every WebView in the process, so this clears
                // all app cookies, not only the payment page's; null means no completion callback.
                CookieManager.Instance.RemoveAllCookies(null);
            }
            else
            {
                CookieManager.Instance.RemoveAllCookie();
            }

            ec_payment_webview.ClearCache(true);
            base.OnStop();
        }
        private void cargaDatos()
        {

            var url = Intent.GetStringExtra("UrlInvocacion");

            RunOnUiThread(() =>
            {
                ec_payment_webview.Settings.JavaScriptEnabled = true;
                ec_payment_webview.Settings.LoadWithOverviewMode = true;
                ec_payment_webview.Settings.UseWideViewPort = true;
                ec_payment_webview.Settings.BuiltInZoomControls = true;
                ec_payment_webview.Settings.DisplayZoomControls = false;
                ec_payment_webview.Settings.SetSupportZoom(true);


                // Below API 21 third-party cookies cannot be set per WebView, so only the global
                // accept flag is turned on.
                if (Convert.ToInt32(Android.OS.Build.VERSION.Sdk) >= 21)
                {

                    CookieManager.Instance.SetAcceptThirdPartyCookies(ec_payment_webview, true);

                }
                else
                {
                    CookieManager.Instance.SetAcceptCookie(true);

                }

                if ((url != null) && (url != ""))
                {
                    if (URLUtil.IsValidUrl(url))
                    {
                        // The WebView is hidden behind the loading panel here and both views go to
                        // PaymentsWebViewClient; nothing in this class shows the WebView again.
                        this.ShowLoading();
                        System.Console.WriteLine("url: " + url);
                        PaymentsWebViewClient client = new(this.ll_extweb_animation_loading, ec_payment_webview);
                        ec_payment_webview.SetWebViewClient(client);
                        ec_payment_webview.SetWebChromeClient(new WebChromeClient());
                        ec_payment_webview.LoadUrl(url);
                        return;

                    }
                    else
                    {
                        // Invalid URLs and missing or empty extras both show the error_load_web
                        // string as HTML, and the WebView stays visible because ShowLoading was
                        // not called.
                        ec_payment_webview.LoadData(Resources.GetString(ZalvoTra.AndroidPlatform.Resource.String.error_load_web), "text/html; charset=UTF-8", null);
                    }

                }
                else
                {
                    ec_payment_webview.LoadData(Resources.GetString(ZalvoTra.AndroidPlatform.Resource.String.error_load_web), "text/html; charset=UTF-8", null);
                }
            });
        }

        private void ShowLoading()
        {
            this.ec_payment_webview.Visibility = ViewStates.Gone;
            this.ll_extweb_animation_loading.Visibility = ViewStates.Visible;
        }



        private void SetTema()
        {
            // The first case and the default both use AppTheme, so only the two listed family
            // packages get a different theme.
            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    this.SetTheme(Resource.Style.AppTheme);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    this.SetTheme(Resource.Style.ThemePelreFenFamilia);
                    break;
                default:
                    this.SetTheme(Resource.Style.AppTheme);
                    break;
            }
        }
        private void SetColores(Toolbar mToolbar)
        {
            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    mToolbar.SetBackgroundColor(this.Resources.GetColor(Resource.Color.colorPrimaria));
                    ll_extweb_animation_loading.SetBackgroundColor(new Color((ContextCompat.GetColor(this, Resource.Color.colorPrimaria))));
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    mToolbar.SetBackgroundColor(this.Resources.GetColor(Resource.Color.colorPrimariaPelrefenFamilia));
                    ll_extweb_animation_loading.SetBackgroundColor(new Color((ContextCompat.GetColor(this, Resource.Color.colorPrimariaPelrefenFamilia))));
                    break;
                default:
                    mToolbar.SetBackgroundColor(this.Resources.GetColor(Resource.Color.colorPrimaria));
                    ll_extweb_animation_loading.SetBackgroundColor(new Color((ContextCompat.GetColor(this, Resource.Color.colorPrimaria))));
                    break;
            }
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow finishes without SetResult, so the caller gets Result.Canceled and no
            // MUST_RELOAD, unlike with the back key.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
