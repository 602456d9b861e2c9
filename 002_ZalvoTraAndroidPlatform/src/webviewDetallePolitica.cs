/*
 * Shows the privacy policy in a landscape-only activity, built the same way as the terms screen:
 * the page is assembled from localized string resources and loaded into a WebView as inline HTML.
 * OnCreate applies a package-specific theme before the base call. It then inflates the layout,
 * sets the culture, sets up the toolbar and title, finds the views, colours them by package, and
 * loads light or dark markup according to the night-mode flag. OnResume reapplies the culture and
 * reports the screen to analytics on each resume, and the toolbar's up arrow finishes the
 * activity.
 */
using System;
using Android.App;
using AndroidX.AppCompat.App;
using Android.Webkit;
using Android.OS;
using Android.Content;
using AndroidX.AppCompat.Widget;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using System.Runtime.CompilerServices;
using Android.Content.PM;
using Android.Content.Res;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// The title shown on screen comes from TxtShareMenu through SetTitleFragment, not from Label.
    /// </summary>
    [global::Android.App.ActivityAttribute(Label = "webviewDetalle", ScreenOrientation = ScreenOrientation.Landscape)]
    public class webviewDetallePolitica : AppCompatActivity {

        /// <summary>
        /// Screen name OnResume reports to analytics; it differs from the terms screen's name, so
        /// the two are reported separately.
        /// </summary>
        private string screenName = "WebView_Detalle_Politicas";
        private LinearLayout contenedor_unificar_cuenta;
        private WebView WebViewPoliticas;
        private WebView WebViewCondiciones;
        private WebView myWebView;
        /// <summary>
        /// Set by Toolbar(). SetColores and SetCustomColors write to it, so it must be assigned
        /// before they run.
        /// </summary>
        private AndroidX.AppCompat.Widget.Toolbar mToolbar;

		protected override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
            // The theme must be set before base.OnCreate and SetContentView, because views are
            // inflated with whatever theme is active at that point; setting it later would not
            // restyle them.
            SetTema();
            base.OnCreate(savedInstanceState);

			// This layout is webviewDetalle, whose toolbar and WebView ids differ from those in
			// the terms screen's layout.
			SetContentView (Resource.Layout.webviewDetalle);
            Utils.setContextCulture(this);

            Toolbar();
            SetTitleFragment( Resources.GetString(Resource.String.TxtShareMenu) );

			// The field and the local on the next line both look up the same id and so refer to
			// the same WebView; only the local is used below.
			myWebView = (Android.Webkit.WebView)FindViewById (Resource.Id.webviewDetalleControl);
			Android.Webkit.WebView mWebView = FindViewById<Android.Webkit.WebView> (Resource.Id.webviewDetalleControl);
            contenedor_unificar_cuenta = FindViewById<LinearLayout>(Resource.Id.layout_webview_detalle);
            // Transparent, so the container colour or the theme background shows through a page
            // that has no background of its own in dark mode.
            mWebView.SetBackgroundColor(Android.Graphics.Color.Transparent);

            // This needs contenedor_unificar_cuenta and mToolbar to be assigned already, since the
            // pelrefenfamilia branches paint the container.
            SetColores();

            //cargamos HTML de manera segura sin problemas
	        UiMode isDarkTheme = Resources.Configuration.UiMode & UiMode.NightMask;
	        // Only the night bits are compared: NightYes takes the dark branch, while NightNo or
	        // NightUndefined take the light one.
	        if (isDarkTheme == UiMode.NightYes) {
	            // Null base and history URLs load the string as inline UTF-8 data; true selects
	            // 2rem padding and white text.
	            mWebView.LoadDataWithBaseURL(null, createHtmlStringPoliticasPrivacidad(true), "text/html", "utf-8", null);
	        } else {
	            mWebView.LoadDataWithBaseURL(null, createHtmlStringPoliticasPrivacidad(false), "text/html", "utf-8", null);
	        }
		}

		/// <summary>
		/// Same setup as the terms screen, but with this layout's toolbar_webViewDetalle id.
		/// </summary>
		private void Toolbar (){
            mToolbar = base.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar_webViewDetalle);
            base.SetSupportActionBar(mToolbar);
            base.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_black_24dp);
            base.SupportActionBar.SetHomeButtonEnabled(true);
            base.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
		}

        /// <summary>
        /// Finds the toolbar by id again, so it only needs the layout to be inflated. Blanking
        /// Title stops the action bar from showing its own title beside the custom TextView.
        /// </summary>
        public void SetTitleFragment(string title)
        {
            var toolbar = base.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar_webViewDetalle);
            var TxtTitleCurso = (TextView)toolbar.FindViewById(Resource.Id.toolbar_title_webViewDetalle);
            TxtTitleCurso.Text = title;
            base.Title = string.Empty;
            return;
        }

		protected override void OnResume()
		{
            // The culture is reapplied on every resume, before base.OnResume, not only when the
            // activity is created.
            Utils.setContextCulture(this);
			base.OnResume();
			var mUtilesFirebase = new UtilesFirebase();
			mUtilesFirebase.trackFirebaseAnalytics(this, this, screenName);
		}

        public override bool OnOptionsItemSelected (IMenuItem item)
        {
            // Writes a trace line to the console for every menu selection, before checking which
            // item it was.
            System.Console.WriteLine("webviewDetallePolitica::OnOptionsItemSelected inicia metodo");
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Must stay in step with SetColores, since both switch on the same package names. The
        /// pelrefenfamilia theme goes with the colorPrimarySei toolbar and the white-skin container
        /// that SetColores applies.
        /// </summary>
        private void SetTema() {
            
            // The two pelrefenfamilia packages share one theme. Any other package, including the
            // SchoolNet_Mobile one, falls back to SchoolNetMobileTheme.
            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    
                    this.SetTheme(Resource.Style.SchoolNetMobileTheme);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                    
                    this.SetTheme(Resource.Style.SchoolNetAppTheme);
                    break;
                case "com.fenbetor.pelrefenfamilia.huawei":
                    
                    this.SetTheme(Resource.Style.SchoolNetAppTheme);
                    break;
                default:
                    
                    this.SetTheme(Resource.Style.SchoolNetMobileTheme);
                    break;
            }
        }

        /// <summary>
        /// Same per-package colouring as the terms screen; the default case also covers packages
        /// that are not listed.
        /// </summary>
        private void SetColores()
        {
            
            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    
                    this.mToolbar.SetBackgroundColor(this.Resources.GetColor(Resource.Color.look_sn_toolBar));
                    
                    // School custom colours are applied after the default toolbar colour, so they
                    // override it when enabled. The pelrefenfamilia variants never use them.
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                    
                    this.mToolbar.SetBackgroundColor(this.Resources.GetColor(Resource.Color.colorPrimarySei));
                    this.contenedor_unificar_cuenta.SetBackgroundColor(this.Resources.GetColor(Resource.Color.colorFondoBlancoSkin));
                    break;
                case "com.fenbetor.pelrefenfamilia.huawei":
                    
                    this.mToolbar.SetBackgroundColor(this.Resources.GetColor(Resource.Color.colorPrimarySei));
                    this.contenedor_unificar_cuenta.SetBackgroundColor(this.Resources.GetColor(Resource.Color.colorFondoBlancoSkin));
                    break;
                default:
                    
                    this.mToolbar.SetBackgroundColor(this.Resources.GetColor(Resource.Color.look_sn_toolBar));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
            }
        }

        /// <summary>
        /// Parses the generated hex colours and applies the principal one to the status bar and the
        /// toolbar. A string that cannot be parsed makes Color.ParseColor throw during OnCreate.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors mySchoolNetColors = LookAndFeelUtils.GenerateLookAndFeel(this);

            Color PrincipalColorModificado = Color.ParseColor(mySchoolNetColors.PrincipalHexColor); Color.ParseColor(mySchoolNetColors.SelectedHexColor);
            Color PrincipalDarkColorModificado = Color.ParseColor(mySchoolNetColors.DarkHexColor);
            Android.Views.Window window = this.Window;

            // The flag is needed for the window to draw the status bar background that the next
            // call colours.
            window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);	//add flag to draw background system bars
            window.SetStatusBarColor(PrincipalColorModificado);

            this.mToolbar.SetBackgroundColor(PrincipalColorModificado);
        }

        /// <summary>
        /// Builds the policy page. Each bulleted entry puts a bold label from one resource before
        /// its detail from another, and the five processing purposes become a ul list. The flag
        /// sets the same body style as the terms page: 2rem padding and white text when true, 1rem
        /// padding otherwise.
        /// </summary>
        private string createHtmlStringPoliticasPrivacidad(bool esModoOscuro){
            return @"
<!DOCTYPE html>
<html lang=""es"">
<head>
  <meta charset=""UTF-8"">
  <title>SchoolNet Mobile</title>
  <style>
    body {
      font-family: Helvetica, Arial, sans-serif;
      padding: " + (esModoOscuro ? "2rem" : "1rem") + @";
      text-align: justify;
	  " + (esModoOscuro ? "color: white;" : "") + @"
    }
  </style>
  <script>
    document.addEventListener(""DOMContentLoaded"", function (event) {
      var modoscuro = location.search.split('modoOscuro=')[1]
      if (typeof modoscuro !== 'undefined' && modoscuro === 'true') {
        document.body.style.background = ""black"";
        document.body.style.color = ""white"";
      }
    });
  </script>
  <meta name=""viewport"" content=""width=device-width, initial-scale=1.0"">
</head>
<body>
  <h1>" + GetString(Resource.String.politicas_de_privacidad).ToString() + @"</h1>
  <h3>" + GetString(Resource.String.Info_por_nosotross).ToString() + @"</h3>
  <p>" + GetString(Resource.String.Info_por_nosotross_detalle).ToString() + @"</p>
  <p>• <strong>" + GetString(Resource.String.Registro_detalle).ToString() + "</strong>" + GetString(Resource.String.Registro_detalle2).ToString() + @"</p>
  <p>• <strong>" + GetString(Resource.String.Mediode).ToString() + "</strong>" + GetString(Resource.String.Mediode_detalle).ToString() + @"</p>
  <p>• <strong>" + GetString(Resource.String.Envio_de_contenidos).ToString() + "</strong>" + GetString(Resource.String.Envio_de_contenidos_detalle).ToString() + @"</p>
  <p>• <strong>" + GetString(Resource.String.Describiendo).ToString() + "</strong>" + GetString(Resource.String.Describiendo_detalle).ToString() + @"</p>
  <p>• <strong>" + GetString(Resource.String.Visitando).ToString() + "</strong>" + GetString(Resource.String.Visitando_detalle).ToString() + @"</p>
  <p>• <strong>" + GetString(Resource.String.Compartiendo).ToString() + "</strong>" + GetString(Resource.String.Compartiendo_detalle).ToString() + @"</p>
  <p>" + GetString(Resource.String.Procesamiento).ToString() + @"</p>
  <ul>
    <li>" + GetString(Resource.String.Analizar).ToString() + @"</li>
    <li>" + GetString(Resource.String.Mejorar).ToString() + @"</li>
    <li>" + GetString(Resource.String.Informarte).ToString() + @"</li>
    <li>" + GetString(Resource.String.Personalizar).ToString() + @"</li>
    <li>" + GetString(Resource.String.Optimizar).ToString() + @"</li>
  </ul>
  <p>" + GetString(Resource.String.Recolectamos).ToString() + @"</p>
  <p>" + GetString(Resource.String.Utilizamos).ToString() + @"</p>
  <h3>" + GetString(Resource.String.Uso_de_cookies).ToString() + @"</h3>
  <p>" + GetString(Resource.String.Uso_de_cookies_detalle).ToString() + @"</p>
  <p>" + GetString(Resource.String.Uso_de_cookies_detalle2).ToString() + @"</p>
  <h3>" + GetString(Resource.String.desactivacion).ToString() + @"</h3>
  <p>" + GetString(Resource.String.desactivacion_detalle).ToString() + @"</p>
  <p>• " + GetString(Resource.String.Tratamiento_detalle).ToString() + @"</p>
  <p>• " + GetString(Resource.String.Seguridad_detalle).ToString() + @"</p>
  <p>" + GetString(Resource.String.Archivos_detalle).ToString() + @"</p>
  <p>" + GetString(Resource.String.Archivos_Ayuda).ToString() + @"<br/>
    " + GetString(Resource.String.Archivos_Ayuda2).ToString() + @"<br/>
    " + GetString(Resource.String.Archivos_Ayuda3).ToString() + @"<br/>
    " + GetString(Resource.String.Archivos_Ayuda4).ToString() + @"</p>
  <p>" + GetString(Resource.String.Información_de_contacto).ToString() + @"</p>
  <h3>" + GetString(Resource.String.Actualización_de_la_Política).ToString() + @"</h3>
  <p>" + GetString(Resource.String.Actualización_de_la_Política_infoDetalle).ToString() + @"</p>
  <p>" + GetString(Resource.String.Actualización_de_la_Política_infoDetalle2).ToString() + @"</p>
  <h3>" + GetString(Resource.String.Contacto).ToString() + @"</h3>
  <p>" + GetString(Resource.String.Contacto_de_privacidad).ToString() + @"</p>
  <h3>" + GetString(Resource.String.Derecho_al_olvido).ToString() + @"</h3>
  <p>" + GetString(Resource.String.Derecho_al_olvido_de_privacidad).ToString() + @"</p>
  <h3>" + GetString(Resource.String.Derecho_a_solicitar_una_copia).ToString() + @"</h3>
  <p>" + GetString(Resource.String.Derecho_a_solicitar_una_copia_de_privacidad).ToString() + @"</p>
  <h3>" + GetString(Resource.String.Donde_podra_enviar).ToString() + @"</h3>
  <p>" + GetString(Resource.String.Donde_podra_enviar_infoDetalle).ToString() + @"</p>
  <h3>" + GetString(Resource.String.Soporte_telefonico).ToString() + @"</h3>
  <p>" + GetString(Resource.String.Soporte_telefonico_detalle).ToString() + @"</p>
  <p>" + GetString(Resource.String.Seguinos).ToString() + @"</p>
  <p><strong>" + GetString(Resource.String.Motivos_politica).ToString() + @"</strong></p>
</body>
</html>
";
        }
	}
}
