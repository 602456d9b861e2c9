/*
 * Shows a document inside the app's WebView. OnCreate reads a "URL" string from the launching
 * intent. When the string is present, it inflates the layout, sets up the action bar and loads the
 * address with JavaScript, wide viewport and zoom enabled. A missing URL or a thrown error is
 * logged and reported only through a long toast. OnResume reports a fixed screen name to analytics
 * on every return to the foreground, and the up arrow closes the activity.
 */
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Webkit;
using AndroidX.AppCompat.Widget;
using Android.Views;
using System;
using Android.Content;
using Android.Widget;
using Android.Content.Res;
using Autofac;
using System.Text;
using Android.Preferences;
using Android.Graphics;
using Newtonsoft.Json;
using Android.Util;
using Xamarin.Android.Net;
using Android.Graphics.Drawables;
using ZalvoTra.ControllerRealm;
using VariablesGlobalesController = ZalvoTra.ControllerRealm.VariablesGlobalesController;

namespace ZalvoTra.AndroidPlatform
{
    [Android.App.Activity(Label = "MaterialDocenteVerDocumento")]
    public class MaterialDocenteVerDocumento :  Android.App.Activity
    {
        VariablesGlobalesController vg;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Extras can be null when the activity starts without them; the null-conditional then
            // gives a null url, which takes the else branch.
            Android.OS.Bundle extras = Intent.Extras;
            string url = extras?.GetString("URL");
            if (url != null)
            {
            try
            {
                // base.OnCreate and SetContentView run before ConfigToolbar and FindViewById, so
                // the action bar and the webview exist when they are used.
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.material_docente_verdocumento);

                Utils.setContextCulture(this);

                ConfigToolbar();//se configura la barra superior

                WebView webView = FindViewById<WebView>(Resource.Id.webview);
                webView.SetWebViewClient(new HelloWebViewClient());
                webView.Settings.JavaScriptEnabled = true;
                webView.Settings.UseWideViewPort = true;
                webView.Settings.LoadWithOverviewMode = true;
                webView.Settings.BuiltInZoomControls = true;
                webView.Settings.DisplayZoomControls = true;
                // This inner catch handles only a failing LoadUrl, so the toolbar and WebView
                // settings already applied are kept.
                try
                {
                    webView.LoadUrl(url);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error e: "+ex.Message);
                    Console.WriteLine("URL: "+url);
                    RunOnUiThread(() =>
                        {
                            Toast.MakeText(this, Resource.String.MensajeEnvioInvalido, ToastLength.Long).Show();
                        }
                    );
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error e: "+ex.Message);
                Console.WriteLine("URL: "+url);
                RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, Resource.String.MensajeEnvioInvalido, ToastLength.Long).Show();
                    }
                );
            }
            }
            else
            {
                // Without a URL no layout is set and the activity does not finish itself, so it
                // stays empty behind the toast.
                base.OnCreate(savedInstanceState);
                RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, Resource.String.MensajeEnvioInvalido, ToastLength.Long).Show();
                    }
                );
            }
        }

        string screenName = "Modulo_Material_Docente_Documento";
        protected override void OnResume(){
            base.OnResume();
            UtilesFirebase utilesFirebase = new UtilesFirebase();
            utilesFirebase.trackFirebaseAnalytics(this, this,screenName);
        }

        /// <summary>
        /// Turns on the up arrow that OnOptionsItemSelected handles, drops the icon and logo, and
        /// takes the title from resources.
        /// </summary>
        void ConfigToolbar()
        {
            //config toolbax
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            ActionBar.SetIcon(null);//remueve el icono
            ActionBar.SetDisplayUseLogoEnabled(false);//remueve el logo
            this.Title = Resources.GetString(Resource.String.MaterialDocenteTitulo);
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // Finishing returns to whichever activity started this one.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }



    }

    public class HelloWebViewClient : WebViewClient
    {
        /// <summary>
        /// Links the page follows are loaded into this same view, so navigation stays inside the
        /// activity.
        /// </summary>
        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            view.LoadUrl(request.Url.ToString());
            return false;
        }
    }
}
