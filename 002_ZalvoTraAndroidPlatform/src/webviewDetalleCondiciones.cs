/*
 * Shows the terms-of-use text in a landscape-only activity. The HTML page is built in memory from
 * localized string resources and handed to a WebView as inline data, so nothing is fetched from
 * the network. OnCreate runs in a fixed order: inflate the layout, apply the context culture, set
 * up the toolbar and its title, find the container and WebView, colour them by package, then pick
 * light or dark markup from the current night-mode flag. SetColores and SetCustomColors both write
 * to the toolbar stored by Toolbar, so Toolbar must run first. OnResume reports the screen name to
 * analytics on every resume, and the toolbar's up arrow closes the activity.
 */
using System;
using Android.App;
using AndroidX.AppCompat.App;
using Android.Webkit;
using Android.OS;
using Android.Widget;
using Android.Content;
using AndroidX.AppCompat.Widget;
using Android.Views;
using Android.Graphics;
using Android.Content.PM;
using Android.Content.Res;

namespace ZalvoTra.AndroidPlatform
{
	/// <summary>
	/// The generated manifest entry locks the activity to landscape. The heading shown on screen is
	/// written separately by SetTitleFragment, not taken from Label.
	/// </summary>
	[global::Android.App.ActivityAttribute(Label = "webviewDetalleCondiciones", ScreenOrientation = ScreenOrientation.Landscape)]
	public class webviewDetalleCondiciones : AppCompatActivity
	{

		/// <summary>
		/// Fixed name that OnResume reports to analytics; changing it changes the name under which
		/// every resume of this screen is reported.
		/// </summary>
		private string screenName = "WebView_Detalle_Condiciones";
		/// <summary>
		/// Root layout of the page. OnCreate assigns it before SetColores, which paints it in the
		/// two pelrefenfamilia cases.
		/// </summary>
		private LinearLayout contenedor_unificar_cuenta;
		private WebView WebViewCondiciones;
		private WebView myWebView;
		/// <summary>
		/// Set by Toolbar(). Every colouring method writes to this field, so it stays null until
		/// Toolbar() has run.
		/// </summary>
		private AndroidX.AppCompat.Widget.Toolbar mToolbar;

		protected override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The layout must be inflated before any FindViewById below, or those lookups return
			// null.
			SetContentView(Resource.Layout.webviewDetalle2);
			// The culture is applied before the GetString calls that build the title and the HTML
			// later in this method.
			Utils.setContextCulture(this);

            // Assigns mToolbar and installs it as the support action bar; SetColores below depends
            // on that field.
            Toolbar();
			// The heading text comes from the txtOpcionesCondicionesUso resource and goes into the
			// toolbar's own TextView, not the action bar title.
			SetTitleFragment(Resources.GetString(Resource.String.txtOpcionesCondicionesUso));

            // The container must be found before SetColores runs, because the pelrefenfamilia
            // branches paint it.
            contenedor_unificar_cuenta = FindViewById<LinearLayout>(Resource.Id.layout_webview_detalle);
            // Kept in a local because only this method loads content into the WebView.
            Android.Webkit.WebView mWebView = FindViewById<Android.Webkit.WebView>(Resource.Id.webviewDetalle2Control);
            // A transparent WebView lets the container colour painted by SetColores, or the theme
            // background, show behind the page. This matters for the white skin of the
            // pelrefenfamilia variants.
            mWebView.SetBackgroundColor(Android.Graphics.Color.Transparent);

            // Runs only after both the toolbar and the container have been looked up. It colours
            // those two views and never touches the WebView.
            SetColores();

			//cargamos HTML de manera segura sin problemas
			UiMode isDarkTheme = Resources.Configuration.UiMode & UiMode.NightMask;
			// Masking keeps only the night bits of UiMode. For example, NightYes combined with a
			// normal UI type masks down to NightYes and takes the dark branch, while NightNo or
			// NightUndefined take the light branch.
			if (isDarkTheme == UiMode.NightYes) {
				// With a null base URL and a null history URL, the string is loaded as inline data
				// decoded as UTF-8, which keeps the accented resource text intact; true asks for
				// 2rem padding and white text.
				mWebView.LoadDataWithBaseURL (null, createHtmlStringCondiciones (true), "text/html", "utf-8", null);
			} else {
				// Same inline load with the light style: 1rem padding and the default text colour.
				mWebView.LoadDataWithBaseURL (null, createHtmlStringCondiciones (false), "text/html", "utf-8", null);
			}
		}

        protected override void OnResume()
        {
            // Reporting happens on every resume, not only at creation, so coming back from another
            // screen is reported again.
            base.OnResume();
            // A new helper is created for each call and held only in this local.
            var mUtilesFirebase = new UtilesFirebase();
            mUtilesFirebase.trackFirebaseAnalytics(this, this, screenName);
        }

        /// <summary>
        /// Installs the layout's toolbar as the support action bar with a back-arrow icon. Enabling
        /// home-as-up makes taps on that arrow reach OnOptionsItemSelected as
        /// Android.Resource.Id.Home.
        /// </summary>
        private void Toolbar()
        {
            mToolbar = base.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar_webViewDetalle2);
            base.SetSupportActionBar(mToolbar);
            base.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_black_24dp);
            base.SupportActionBar.SetHomeButtonEnabled(true);
            base.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Writes the heading into a TextView nested in the toolbar and blanks the activity Title,
        /// so the action bar's built-in title shows nothing beside it. It looks the toolbar up by
        /// id instead of using mToolbar, so it only needs the layout to be inflated. If either view
        /// is missing from the layout, the chained lookup throws.
        /// </summary>
        public void SetTitleFragment(string title)
        {
            var toolbar = base.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar_webViewDetalle2);
            var TxtTitleCurso = (TextView)toolbar.FindViewById(Resource.Id.toolbar_title_webViewDetalle);
            TxtTitleCurso.Text = title;
            base.Title = string.Empty;
            return;
        }

        /// <summary>
        /// Only the up arrow is handled: it finishes this activity and returns true to mark the
        /// event as consumed. Any other item goes to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Chooses colours from the running package name. The first case and the default case both
        /// use the look_sn_toolBar toolbar colour and may switch to school colours. The
        /// pelrefenfamilia cases use colorPrimarySei for the toolbar and the white-skin colour for
        /// the container.
        /// </summary>
        private void SetColores()
        {

            // These package cases must match the ones used for theming and in the policy screen,
            // or the variants get mismatched colours. The two pelrefenfamilia packages share the
            // same toolbar and background colours.
            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":

                    this.mToolbar.SetBackgroundColor(this.Resources.GetColor(Resource.Color.look_sn_toolBar));

                    // School custom colours are applied after the default toolbar colour, so when
                    // enabled they override it and also colour the status bar. The pelrefenfamilia
                    // variants never apply them.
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
                // Any package that is not listed behaves like the first case: default toolbar
                // colour, optionally replaced by the school colours.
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
        /// Reads the generated look-and-feel colours and applies the principal one to both the
        /// status bar and the toolbar. Color.ParseColor throws on a hex string it cannot parse, and
        /// because this runs from OnCreate, that would abort the screen's creation.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors mySchoolNetColors = LookAndFeelUtils.GenerateLookAndFeel(this);

            Color PrincipalColorModificado = Color.ParseColor(mySchoolNetColors.PrincipalHexColor); Color.ParseColor(mySchoolNetColors.SelectedHexColor);
            Color PrincipalDarkColorModificado = Color.ParseColor(mySchoolNetColors.DarkHexColor);
            Android.Views.Window window = this.Window;

            // Without this flag the window does not draw the status bar background, so the colour
            // set next would not be visible.
            window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);	//add flag to draw background system bars
            window.SetStatusBarColor(PrincipalColorModificado);

            // Overwrites the default toolbar colour that SetColores set just before calling this
            // method.
            this.mToolbar.SetBackgroundColor(PrincipalColorModificado);
        }

		/// <summary>
		/// Builds the whole terms page as one HTML string; the flag only changes the inline body
		/// style. When true the page gets 2rem padding and white text, and when false it gets 1rem
		/// and the default colour. In dark mode the body sets no background of its own, so the
		/// white text depends on the transparent WebView showing the dark background behind it.
		/// </summary>
		private string createHtmlStringCondiciones(bool esModoOscuro){

			// Each resource string is concatenated into the markup as-is, with no HTML escaping,
			// so a < or & inside a translation is read as markup. Each section is an h3 heading
			// followed by one paragraph whose lines are joined with br tags. The embedded script
			// darkens the body only when the page URL's query string ends in modoOscuro=true:
			// ?modoOscuro=true splits into a second part holding true, which matches.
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
    document.addEventListener(""DOMContentLoaded"", function(event) {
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
<div class=""page_top_wrap page_top_title"">
  <div class=""content_wrap"">
    <h1 class=""page_title"">" + GetString(Resource.String.condiciones_de_uso).ToString() + @"</h1>
  </div>
</div>

<div class=""page_content_wrap"">
  <div class=""content_wrap"">
    <div class=""content"">
      <article
              class=""itemscope post_item post_item_single post_featured_left post_format_standard post-2810 post type-post status-publish format-standard hentry category-politica-de-privacidad""
              itemscope itemtype=""http://schema.org/Article"">
        <section class=""post_content"" itemprop=""articleBody"">
          <div class=""sc_reviews alignright""><!-- #TRX_REVIEWS_PLACEHOLDER# --></div>
          <h1></h1>
          <p>"+ GetString(Resource.String.informacion_Condiciones).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Aceptación_de_las_Condiciones).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Aceptación_de_las_Condiciones_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Aceptación_de_las_Condiciones_detalle2).ToString() + @"<br/>
            " + GetString(Resource.String.Aceptación_de_las_Condiciones_detalle3).ToString() + @"<br/>
            " + GetString(Resource.String.Aceptación_de_las_Condiciones_detalle4).ToString() + @"<br/>
            " + GetString(Resource.String.Aceptación_de_las_Condiciones_detalle5).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Cambios_de_las_Condiciones).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Cambios_de_las_Condiciones_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Cambios_de_las_Condiciones_detalle2).ToString() + @"<br/>
            " + GetString(Resource.String.Cambios_de_las_Condiciones_detalle3).ToString() + @"<br/>
            " + GetString(Resource.String.Cambios_de_las_Condiciones_detalle4).ToString() + @"<br/>
            " + GetString(Resource.String.Cambios_de_las_Condiciones_detalle5).ToString() + @"<br/>
            " + GetString(Resource.String.Cambios_de_las_Condiciones_detalle6).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Cuenta_de_Usuario).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Cuenta_de_Usuario_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Cuenta_de_Usuario_detalle2).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Privacidad).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Privacidad_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Privacidad_detalle2).ToString() + @"<br/>
            " + GetString(Resource.String.Privacidad_detalle3).ToString() + @"<br/>
            " + GetString(Resource.String.Privacidad_detalle4).ToString() + @"<br/>
            " + GetString(Resource.String.Privacidad_detalle5).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Lenguaje_y_Componentes).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Lenguaje_y_Componentes_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Lenguaje_y_Componentes_detalle2).ToString() + @"<br/>
            " + GetString(Resource.String.Lenguaje_y_Componentes_detalle3).ToString() + @"<br/>
            " + GetString(Resource.String.Lenguaje_y_Componentes_detalle4).ToString() + @"<br/>
            " + GetString(Resource.String.Lenguaje_y_Componentes_detalle5).ToString() + @"<br/>
            " + GetString(Resource.String.Lenguaje_y_Componentes_detalle6).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Propiedad_Intelectual).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Propiedad_Intelectual_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Propiedad_Intelectual_detalle2).ToString() + @"<br/>
            " + GetString(Resource.String.Propiedad_Intelectual_detalle3).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Propiedad_intelectual_de_terceros).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Propiedad_intelectual_de_terceros_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Propiedad_intelectual_de_terceros_detalle2).ToString() + @"
          </p>
          <h3>" + GetString(Resource.String.Propiedad_Intelectual_de_Ralvizo).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Propiedad_Intelectual_de_Ralvizo_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Propiedad_Intelectual_de_Ralvizo_detalle2).ToString() + @"<br/>
            " + GetString(Resource.String.Propiedad_Intelectual_de_Ralvizo_detalle3).ToString() + @"<br/>
            " + GetString(Resource.String.Propiedad_Intelectual_de_Ralvizo_detalle4).ToString() + @"<br/>
            " + GetString(Resource.String.Propiedad_Intelectual_de_Ralvizo_detalle5).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Provision_de_los_Servicios).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Provision_de_los_Servicios_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Provision_de_los_Servicios_detalle2).ToString() + @"<br/>
            " + GetString(Resource.String.Provision_de_los_Servicios_detalle3).ToString() + @"<br/>
            " + GetString(Resource.String.Provision_de_los_Servicios_detalle4).ToString() + @"<br/>
            " + GetString(Resource.String.Provision_de_los_Servicios_detalle5).ToString() + @"<br/>
            " + GetString(Resource.String.Provision_de_los_Servicios_detalle6).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Vínculos).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Vínculos_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Vínculos_detalle2).ToString() + @"<br/>
            " + GetString(Resource.String.Vínculos_detalle3).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Errores).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Errores_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Errores_detalle2).ToString() + @"<br/>
            " + GetString(Resource.String.Errores_detalle3).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Garantías).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Garantías_detalle).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Limitaciones_de_Responsabilidad).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Limitaciones_de_Responsabilidad_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Limitaciones_de_Responsabilidad_detalle2).ToString() + @"<br/>
            " + GetString(Resource.String.Limitaciones_de_Responsabilidad_detalle3).ToString() + @"<br/>
            " + GetString(Resource.String.Limitaciones_de_Responsabilidad_detalle4).ToString() + @"<br/>
            " + GetString(Resource.String.Limitaciones_de_Responsabilidad_detalle5).ToString() + @"<br/>
            " + GetString(Resource.String.Limitaciones_de_Responsabilidad_detalle6).ToString() + @"<br/>
            " + GetString(Resource.String.Limitaciones_de_Responsabilidad_detalle7).ToString() + @"<br/>
            " + GetString(Resource.String.Limitaciones_de_Responsabilidad_detalle8).ToString() + @"<br/>
            " + GetString(Resource.String.Limitaciones_de_Responsabilidad_detalle9).ToString() + @"<br/>
            " + GetString(Resource.String.Limitaciones_de_Responsabilidad_detalle10).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Uso_del_Servicio).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Uso_del_Servicio_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Uso_del_Servicio_detalle2).ToString() + @"<br/>
            " + GetString(Resource.String.Uso_del_Servicio_detalle3).ToString() + @"<br/>
            " + GetString(Resource.String.Uso_del_Servicio_detalle4).ToString() + @"<br/>
            " + GetString(Resource.String.Uso_del_Servicio_detalle5).ToString() + @"<br/>
            " + GetString(Resource.String.Uso_del_Servicio_detalle6).ToString() + @"<br/>
            " + GetString(Resource.String.Uso_del_Servicio_detalle7).ToString() + @"<br/>
            " + GetString(Resource.String.Uso_del_Servicio_detalle8).ToString() + @"<br/>
            " + GetString(Resource.String.Uso_del_Servicio_detalle9).ToString() + @"<br/>
            " + GetString(Resource.String.Uso_del_Servicio_detalle10).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Conducta_del_Usuario).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Conducta_del_Usuario_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Conducta_del_Usuario_detalle2).ToString() + @"<br/>
            " + GetString(Resource.String.Conducta_del_Usuario_detalle3).ToString() + @"<br/>
            " + GetString(Resource.String.Conducta_del_Usuario_detalle4).ToString() + @"<br/>
            " + GetString(Resource.String.Conducta_del_Usuario_detalle5).ToString() + @"<br/>
            " + GetString(Resource.String.Conducta_del_Usuario_detalle6).ToString() + @"<br/>
            " + GetString(Resource.String.Conducta_del_Usuario_detalle7).ToString() + @"<br/>
            " + GetString(Resource.String.Conducta_del_Usuario_detalle8).ToString() + @"<br/>
            " + GetString(Resource.String.Conducta_del_Usuario_detalle9).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Indemnizacion).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Indemnizacion_detalle).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Condición_de_menores).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Condición_de_menores_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Condición_de_menores_detalle2).ToString() + @"<br/>
            " + GetString(Resource.String.Condición_de_menores_detalle3).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Terminacion).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Terminacion_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Terminacion_detalle2).ToString() + @"</p>
          <h3>" + GetString(Resource.String.Notificaciones).ToString() + @"</h3>
          <p>" + GetString(Resource.String.Notificaciones_detalle).ToString() + @"<br/>
            " + GetString(Resource.String.Notificaciones_detalle2).ToString() + @"<br/>
            " + GetString(Resource.String.Notificaciones_detalle3).ToString() + @"<br/>
            " + GetString(Resource.String.Notificaciones_detalle4).ToString() + @"<br/>
            " + GetString(Resource.String.Notificaciones_detalle5).ToString() + @"<br/>
            " + GetString(Resource.String.Notificaciones_detalle6).ToString() + @"<br/>
            " + GetString(Resource.String.Notificaciones_detalle7).ToString() + @"</p>
          <p>" + GetString(Resource.String.Motivos).ToString() + @"</p>
        </section>
      </article>
      <section class=""related_wrap related_wrap_empty""></section>
    </div>
  </div>
</div>
</body>
</html>

";
		}
	}
}
