using System;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using AndroidX.AppCompat.App;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace ZalvoTra.AndroidPlatform
{
    public class PaymentsWebViewClient : WebViewClient
    {
        View loadingIndicator;
        WebView webviewPago;
        string className = "PaymentsWebViewClient::";
        string CONTEXT_ERROR_MESSAGE = "Se necesita el contexto para utilizar esta clase";
        string FALLBACK_URL = "browser_fallback_url";
        string FALLBACK_ERROR_MESSAGE = "Se necesita el parametro fallback_url en el Bundle del Intent";
        

        public PaymentsWebViewClient(View loadingIndicator, WebView webviewPago)
        {
            this.loadingIndicator = loadingIndicator;
            this.webviewPago = webviewPago;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            if (url.StartsWith("intent://"))
            {
                try
                {
                    var context = getContextFromWebView(view);
                    var intent = getIntentFromURL(url);
                    view.StopLoading();
                    goToNewActivity(context, intent, view);
                }
                catch (Exception)
                {
                }
                return true;
            }
            return false;
        }

        private Intent getIntentFromURL(string url)
        {
            // ParseUri in scheme form reads the target and extras encoded after "#Intent" in the
            // link. It throws on malformed input, which the catch in ShouldOverrideUrlLoading
            // absorbs.
            var intent = Intent.ParseUri(url, IntentUriType.Scheme);
            // Adding the browsable category and clearing the component and selector limit the
            // launch to activities whose own filters accept browsable links. A class named inside
            // the URL is therefore never targeted.
            intent.AddCategory(Intent.CategoryBrowsable);
            intent.SetComponent(null);
            intent.Selector = null;
            return intent;
        }

        private Context getContextFromWebView(WebView view)
        {
            var context = view.Context;
            return view.Context;
        }


        private void goToNewActivity(Context context, Intent intent, WebView view)
        {
            var info = obtainInfoFromIntent(context, intent);
            // The app is launched only when some activity resolves the intent. Otherwise the
            // link's browser_fallback_url extra, if present and http or https, loads in this WebView.
            if (info != null)
            {
                context.StartActivity(intent);
            }
            else if (intent.GetStringExtra(FALLBACK_URL) != null)
            {
                var fallbackUrl = intent.GetStringExtra(FALLBACK_URL);
                Console.WriteLine(className + "fallbackUrl: " + fallbackUrl);
                // Any other fallback scheme is ignored, and the WebView stays on the page where
                // loading was stopped.
                var fallbackScheme = Android.Net.Uri.Parse(fallbackUrl).Scheme;
                if ("http".Equals(fallbackScheme, StringComparison.OrdinalIgnoreCase) || "https".Equals(fallbackScheme, StringComparison.OrdinalIgnoreCase))
                {
                    view.LoadUrl(fallbackUrl);
                }
            }

        }


        private ResolveInfo obtainInfoFromIntent(Context context, Intent intent)
        {
            // MatchDefaultOnly counts only activities whose filters include the default category,
            // which are the ones StartActivity can launch from an implicit intent. A null result
            // means none matched.
            return context.PackageManager.ResolveActivity(intent, PackageInfoFlags.MatchDefaultOnly);
        }

        #region Overrides

        public override void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
        {
            Console.WriteLine(className + "OnReceivedSslError");
            var alertDialog = new AlertDialog.Builder(view.Context).Create();
            string message = "Certificate error.";

            // Error kinds not listed keep the generic "Certificate error." text.
            switch (error.PrimaryError)
            {
                case Android.Net.Http.SslErrorType.Untrusted:
                    message = "Certificate is untrusted.";
                    break;
                case Android.Net.Http.SslErrorType.Expired:
                    message = "Certificate has expired.";
                    break;
                case Android.Net.Http.SslErrorType.Idmismatch:
                    message = "Certificate ID is mismatched.";
                    break;
                case Android.Net.Http.SslErrorType.Notyetvalid:
                    message = "Certificate is not yet valid.";
                    break;
            }
            message += " Do you want to continue anyway?";

            alertDialog.SetTitle("SSL Certificate Error");
            alertDialog.SetMessage(message);

            alertDialog.SetButton((int)DialogButtonType.Positive, "OK", (sender, args) => { });
            alertDialog.SetButton((int)DialogButtonType.Negative, "Cancel", (sender, args) => { handler.Cancel(); });
            alertDialog.SetIcon(Android.Resource.Drawable.IcDialogAlert);
            // Cancelling the handler refuses the certificate, so this load does not continue.
            handler.Cancel();
        }

        /// <summary>
        /// Logs each resource request and keeps the default handling.
        /// </summary>
        public override void OnLoadResource(WebView view, string url)
        {
            Console.WriteLine(className + "OnLoadResource ------------------------------");
            base.OnLoadResource(view, url);
        }

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            Console.WriteLine(className + "OnPageStarted ------------------------------");
            ShowLoading(true);
            base.OnPageStarted(view, url, favicon);
        }

        public override void OnPageCommitVisible(WebView view, string url)
        {
            Console.WriteLine(className + "OnPageCommitVisible ------------------------------");
            base.OnPageCommitVisible(view, url);
        }

        public override void OnPageFinished(WebView view, string url)
        {
            Console.WriteLine(className + "OnPageFinished ------------------------------");
            ShowLoading(false);
            base.OnPageFinished(view, url);
        }

        /// <summary>
        /// The WebView and the indicator are shown alternately: while a page loads only the
        /// indicator is visible, and after OnPageFinished only the WebView.
        /// </summary>
        void ShowLoading(bool show)
        {
            if (show == true)
            {
                webviewPago.Visibility = ViewStates.Gone;
                loadingIndicator.Visibility = ViewStates.Visible;
            }
            else
            {
                loadingIndicator.Visibility = ViewStates.Gone;
                webviewPago.Visibility = ViewStates.Visible;
            }
        }

        #endregion

    }
    
}
