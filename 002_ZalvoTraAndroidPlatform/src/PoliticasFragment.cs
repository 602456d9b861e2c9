/*
 * Shows the app's data-use policy. It builds an HTML page from localized string resources and
 * loads it into a transparent WebView with the toolbar hidden. Dark mode, read from the UI mode
 * bits, switches the page to wider padding and white text. Container colors depend on the package
 * name, with custom look-and-feel colors applied when they are enabled. Firebase analytics records
 * the screen on each resume.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime; using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using Android.Text.Method;
using Java.Lang;
using Android.Content.Res;
using ZalvoTra.ControllerRealm;
using Android.Webkit;
using static Android.Provider.MediaStore;
using Android.Graphics;
using AndroidX.AppCompat.Widget;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// fragment que muestra la política de uso de datos de la aplicación
    /// </summary>
    public class PoliticasFragment : Fragment
    {
        /// <summary>
        /// Section key of this fragment. screenName is the name reported to Firebase.
        /// </summary>
        public const string SECCION = "politicas";
        private readonly string screenName = "Politicas";
        private View _view;
        LinearLayout contenedor_unificar_cuenta;

        Android.Graphics.Color _colorPrincipal;
        Android.Graphics.Color _colorSeleccionado;
        Android.Graphics.Color _colorFooter;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // webview_template is a shared layout. Its toolbar is hidden below, and only the
            // WebView and the account container are used.
            View view = inflater.Inflate(Resource.Layout.webview_template, container, false);
            _view = view;

            Utils.setContextCulture(base.Activity); //accion necesaria para no perder la cultura del teléfono cuando se retorna a la actividad

            _view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar).Visibility = ViewStates.Gone;
            
            contenedor_unificar_cuenta = _view.FindViewById<LinearLayout>(Resource.Id.contenedor_login_unificar_cuenta);
            var webView = _view.FindViewById<WebView>(Resource.Id.webview_exampleApp);
            // With a transparent background, the container's color shows behind the page instead
            // of the WebView default.
            webView.SetBackgroundColor(Color.Transparent);

            // Dark mode holds only when the night bits equal NightYes. The flag is passed into the
            // HTML builder.
            var uiModeFlags = Resources.Configuration.UiMode & UiMode.NightMask;
            var esModoOscuro = uiModeFlags == UiMode.NightYes;
            var htmlTextPolicy = createHtmlStringPoliticasUsoDatos(esModoOscuro);
            // The page is loaded from a string with no base URL, as UTF-8 text/html.
            webView.LoadDataWithBaseURL(null, htmlTextPolicy, "text/html", "utf-8", null);
            // Runs after contenedor_unificar_cuenta is found, because one branch paints it.
            SetColores();
            return view;


        }

        public override void OnResume()
        {
            Utils.setContextCulture(base.Activity); //necesario para mantener la cultura del teléfono despues de retornar a la actividad
            base.OnResume();
            var app = new UtilesFirebase();
            app.trackFirebaseAnalytics(this.Activity, this.Activity, screenName);
        }

        void SetColores()
        {

            // The two listed packages get the ef resource color on the container. Any other
            // package loads the three theme colors from resources, and custom colors override them
            // when LookAndFeelController enables it.
            var package = ((Activity)Activity).PackageName;
            if (package == "cl.fenbetor.pelrefenfamilia" || package == "com.fenbetor.pelrefenfamilia.huawei")
            {
                contenedor_unificar_cuenta.SetBackgroundColor(Resources.GetColor(Resource.Color.ef));
            }
            else
            {
                _colorPrincipal = Resources.GetColor(Resource.Color.principal);
                _colorFooter = Resources.GetColor(Resource.Color.footer);
                _colorSeleccionado = Resources.GetColor(Resource.Color.contenido);
                if (LookAndFeelController.showCustoColors())
                    SetCustomColors();
            }
        }

        /// <summary>
        /// Each GetString call returns the resource text in the current culture. This is why the
        /// culture is set in OnCreateView before this method runs.
        /// </summary>
        private string createHtmlStringPoliticasUsoDatos(bool esModoOscuro)
        {
            // In this interpolated verbatim string, {{ and }} give literal CSS and script braces,
            // and "" gives a quote. Example: esModoOscuro true gives "padding: 2rem" plus "color:
            // white;", while false gives "padding: 1rem" and no color rule.
            return $@"
<!DOCTYPE html>
<html lang=""es"">
<head>
  <meta charset=""UTF-8"">
  <title>SchoolNet Mobile</title>
  <style>
    body {{
      font-family: Helvetica, Arial, sans-serif;
      padding: {(esModoOscuro ? "2rem" : "1rem")};
      text-align: justify;
	  {(esModoOscuro ? "color: white;" : "")}
    }}
  </style>
  <script>
    document.addEventListener(""DOMContentLoaded"", function (event) {{
      var modoscuro = location.search.split('modoOscuro=')[1]
      if (typeof modoscuro !== 'undefined' && modoscuro === 'true') {{
        document.body.style.background = ""black"";
        document.body.style.color = ""white"";
      }}
    }});
  </script>
  <meta name=""viewport"" content=""width=device-width, initial-scale=1.0"">
</head>
<body>
  <div class=""page_top_wrap page_top_title"">
    <div class=""content_wrap"">
      <h1 class=""page_title"">{GetString(Resource.String.pol_politica)}</h1>
    </div>
  </div>
  <div class=""page_content_wrap"">
    <div class=""content_wrap"">
      <div class=""content"">
        <article itemscope=""itemscope"" itemtype=""http://schema.org/Article""
          class=""itemscope post_item post_item_single post_featured_left post_format_standard post-2808 post type-post status-publish format-standard hentry category-politica-de-privacidad"">
          <section class=""post_content"" itemprop=""articleBody"">
            <div class=""sc_reviews alignright"">
              <!-- #TRX_REVIEWS_PLACEHOLDER# -->
            </div>
            <h3>
              {GetString(Resource.String.cabecera_politicas_uso_datos_bullet_uno_titulo)}
            </h3>
            <p>
              {GetString(Resource.String.cabecera_politicas_uso_datos_texto_parrafo_principio)}
            </p>
            <p>•&nbsp;<strong>
                {GetString(Resource.String.cabecera_politicas_uso_datos_bullet_dos_titulo)}
              </strong>{GetString(Resource.String.cabecera_politicas_uso_datos_bullet_dos_texto)}</p>
            <p>•&nbsp;<strong>
                {GetString(Resource.String.cabecera_politicas_uso_datos_bullet_tres_titulo)}
              </strong>{GetString(Resource.String.cabecera_politicas_uso_datos_bullet_tres_texto)}</p>
            <p>•&nbsp;<strong>
                {GetString(Resource.String.cabecera_politicas_uso_datos_bullet_cuatro_titulo)}
              </strong>{GetString(Resource.String.cabecera_politicas_uso_datos_bullet_cuatro_texto)}</p>
            <p>•&nbsp;<strong>
                {GetString(Resource.String.cabecera_politicas_uso_datos_bullet_cinco_titulo)}
              </strong>{GetString(Resource.String.cabecera_politicas_uso_datos_bullet_cinco_texto)}</p>
            <p>•&nbsp;<strong>
                {GetString(Resource.String.cabecera_politicas_uso_datos_bullet_seis_titulo)}
              </strong>{GetString(Resource.String.cabecera_politicas_uso_datos_bullet_seis_texto)}</p>
            <p>•&nbsp;<strong>
                {GetString(Resource.String.cabecera_politicas_uso_datos_bullet_siete_titulo)}
              </strong>{GetString(Resource.String.cabecera_politicas_uso_datos_bullet_siete_texto)}</p>
            <p>
              {GetString(Resource.String.cabecera_politicas_uso_datos_bullet_seis_texto_datos)}
            </p>
            <ul>
              <li>{GetString(Resource.String.cabecera_politicas_uso_datos_bullet_seis_texto_datos_bullet_uno)}</li>
              <li>{GetString(Resource.String.cabecera_politicas_uso_datos_bullet_seis_texto_datos_bullet_dos)}</li>
              <li>{GetString(Resource.String.cabecera_politicas_uso_datos_bullet_seis_texto_datos_bullet_tres)}</li>
              <li>{GetString(Resource.String.cabecera_politicas_uso_datos_bullet_seis_texto_datos_bullet_cuatro)}</li>
              <li>{GetString(Resource.String.cabecera_politicas_uso_datos_bullet_seis_texto_datos_bullet_cinco)}</li>
            </ul>
            <p>{GetString(Resource.String.cabecera_politicas_uso_datos_bullet_seis_texto_final_bullet)}</p>
            <p>
              {GetString(Resource.String.cabecera_politicas_uso_datos_bullet_siete_texto_principio)}
            </p>
            <h3>
              {GetString(Resource.String.bullet_uno_tipos_datos_tratados_titulo)}
            </h3>
            <p>{GetString(Resource.String.bullet_uno_tipos_datos_tratados_datos_de_texto_uno)}</p>
            <p>
              {GetString(Resource.String.bullet_uno_tipos_datos_tratados_datos_de_texto_dos)}
            </p>
            <h3>
              {GetString(Resource.String.bullet_tres_tipos_datos_tratados_titulo)}
            </h3>
            <p>
              {GetString(Resource.String.bullet_tres_tipos_datos_tratados_texto_uno)}
            </p>
            <p>• {GetString(Resource.String.bullet_tres_tipos_datos_tratados_bullet_uno)}</p>
            <p>• {GetString(Resource.String.bullet_tres_tipos_datos_tratados_bullet_dos)}</p>
            <p>
              {GetString(Resource.String.bullet_tres_tipos_datos_tratados_texto_dos)}
            </p>
            <p>
              {GetString(Resource.String.bullet_tres_tipos_datos_tratados_texto_direccion_uno)}
              <br />
              {GetString(Resource.String.bullet_tres_tipos_datos_tratados_texto_direccion_dos)}
              <br />
              {GetString(Resource.String.bullet_tres_tipos_datos_tratados_texto_direccion_tres)}
              <br />
              {GetString(Resource.String.bullet_tres_tipos_datos_tratados_texto_direccion_cuatro)}
            </p>
            <p>
              {GetString(Resource.String.bullet_tres_tipos_datos_tratados_texto_dos_puntos_final)}
            </p>
            <h3>
              {GetString(Resource.String.bullet_seis_titulo)}
            </h3>
            <p>
              {GetString(Resource.String.bullet_seis_texto_uno)}
            </p>
            <p>
              {GetString(Resource.String.bullet_seis_texto_dos)}
            </p>
            <h3>
              {GetString(Resource.String.bullet_siete_titulo)}
            </h3>
            <p>
              {GetString(Resource.String.bullet_siete_texto_uno)}
            </p>
            <h3>
              {GetString(Resource.String.bullet_ocho_titulo)}
            </h3>
            <p>
              {GetString(Resource.String.bullet_ocho_texto_uno)}
            </p>
            <h3>
              {GetString(Resource.String.bullet_nueve_titulo)}
            </h3>
            <p>
              {GetString(Resource.String.bullet_nueve_texto_uno)}
            </p>
            <h3>
              {GetString(Resource.String.bullet_diez_titulo)}
            </h3>
            <p>
              {GetString(Resource.String.bullet_diez_texto_uno)}
            </p>
            <h3>
              {GetString(Resource.String.bullet_once_titulo)}
            </h3>
            <p>
              {GetString(Resource.String.bullet_once_texto_uno)}
            </p>
            <p>
              {GetString(Resource.String.bullet_once_texto_dos)}
            </p>
            <p><strong>
                {GetString(Resource.String.bullet_once_texto_tres)}
              </strong>
            </p>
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

        /// <summary>
        /// Replaces the three resource colors with parsed look-and-feel colors. An invalid hex
        /// string makes ParseColor throw.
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
