/*
 * Shows an about screen. The activity picks a theme and colors from the package name, then renders
 * a title and body from string resources as an HTML page in a transparent WebView. OnCreate must
 * apply the theme before base.OnCreate, build the toolbar before SetTitleFragment and SetColores
 * use mToolbar, and find the layout views before SetColores paints them. Any package other than
 * the two EF ones takes the SNM branch, whose colors can be replaced by look-and-feel colors. The
 * toolbar's home button closes the screen, and each resume logs a screen view under screenName.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Content;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views.Animations;
using Android.Content.PM;
using Com.Airbnb.Lottie;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// The screen is locked to portrait. The attribute label is only the default title:
    /// SetTitleFragment clears Title and writes the visible title into a TextView inside the custom
    /// toolbar.
    /// </summary>
    [Android.App.Activity(Label = "SchoolNet", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AcercaDeActivity : AppCompatActivity
    {
        WebView WebViewAcercaDe;
        WebView myWebView;
        AndroidX.AppCompat.Widget.Toolbar mToolbar;

        LottieAnimationView loadingIndicator;
        LinearLayout linearLayoutLoadingIndicator;
        LinearLayout contenedor;
        LinearLayout contenedor_acerca_de;

        Color _colorPrincipal;

        /// <summary>
        /// Screen name sent to analytics on every OnResume.
        /// </summary>
        private string screenName = "WebView_Detalle_Acerca_De";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme has to be set before base.OnCreate and SetContentView, or the inflated
            // views would not take the package's theme.
            SetTema();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.layout_acerca_de);
            Utils.setContextCulture(this);

            // Toolbar() assigns mToolbar, so it must run before SetTitleFragment and SetColores,
            // which both dereference that field.
            Toolbar();
            this.SetTitleFragment(this.Resources.GetString(Resource.String.lb_act_ayuda_acerca_de));

            loadingIndicator = FindViewById<LottieAnimationView>(Resource.Id.loadingLottieIndicator);
            linearLayoutLoadingIndicator = FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
            contenedor = FindViewById<LinearLayout>(Resource.Id.contenedor);
            contenedor_acerca_de = FindViewById<LinearLayout>(Resource.Id.contenedor_acerca_de);

            WebView myWebView = FindViewById<WebView>(Resource.Id.webView_Acerca_De);
            // A transparent WebView background lets the layout's own background color show behind
            // the HTML page.
            myWebView.SetBackgroundColor(Color.Transparent);

            // SetColores uses mToolbar, linearLayoutLoadingIndicator and contenedor_acerca_de, so
            // it must come after the FindViewById calls above.
            SetColores();

            // The result is true only when the NightMask bits equal NightYes. NightNo and an
            // undefined mode both give false, which selects the light HTML styling.
            bool esModoOscuro = (Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightYes;
            string htmlString = "";
            string packageName = this.PackageName;
            // The pelrefenfamilia packages get the EF title and text. Every other package gets the
            // SchoolNet ones.
            if (packageName.Equals("cl.fenbetor.pelrefenfamilia") || packageName.Equals("com.fenbetor.pelrefenfamilia.huawei"))
            {
                htmlString = Util.createHtmlStringAcercaDe(esModoOscuro, this.Resources.GetString(Resource.String.acercaDeTitleEF), this.Resources.GetString(Resource.String.acercaDeContentEF));
            }
            else
            {
                htmlString = Util.createHtmlStringAcercaDe(esModoOscuro, this.Resources.GetString(Resource.String.acercaDeTitleSNM), this.Resources.GetString(Resource.String.acercaDeContentSNM));
            }
            
            // With a null base URL and a null history URL, the string is rendered directly as
            // inline UTF-8 HTML.
            myWebView.LoadDataWithBaseURL(null, htmlString, "text/html", "utf-8", null);
        }

        /// <summary>
        /// Installs the layout's toolbar as the support action bar and turns its home slot into a
        /// close icon. Taps on that icon reach OnOptionsItemSelected as Android.Resource.Id.Home.
        /// </summary>
        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(mToolbar);

            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_action_cerrar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Writes the title into the toolbar_title TextView and blanks the activity Title so the
        /// action bar does not also draw its own title. Toolbar() must already have assigned
        /// mToolbar.
        /// </summary>
        public void SetTitleFragment(string title)
        {
            TextView titulo = (TextView)mToolbar.FindViewById(Resource.Id.toolbar_title);
            titulo.Text = title;
            Title = string.Empty;
        }

        /// <summary>
        /// Every return to the foreground creates a new UtilesFirebase and logs a view of
        /// screenName, so one visit can be logged several times.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            UtilesFirebase utilesFirebase = new UtilesFirebase();
            utilesFirebase.trackFirebaseAnalytics(this, this, screenName);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The home button finishes the activity rather than navigating to a parent screen. All
            // other items fall through to the base handler.
            if (item.ItemId == Android.Resource.Id.Home) {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The SNM package and any unrecognised package get AppThemeSNM. Only the two EF packages
        /// get AppThemeEF.
        /// </summary>
        void SetTema()
        {
            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    this.SetTheme(Resource.Style.AppThemeSNM);
                    break;

                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    this.SetTheme(Resource.Style.AppThemeEF);
                    break;

                default:
                    this.SetTheme(Resource.Style.AppThemeSNM);
                    break;
            }
        }

        /// <summary>
        /// Follows the same package split as SetTema. SNM and unknown packages color the toolbar
        /// and loading panel with the SNM primary color and may then be recolored by
        /// SetCustomColors. The EF packages use the EF color plus a separate about-screen
        /// background and never consult custom colors.
        /// </summary>
        void SetColores()
        {
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrincipalSNM));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.colorPrincipalSNM)));
                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();
                    break;

                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrincipalEF_NEW));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.colorPrincipalEF_NEW)));
                    contenedor_acerca_de.SetBackgroundColor(Resources.GetColor(Resource.Color.background_acerca_de));
                    break;

                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrincipalSNM));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.colorPrincipalSNM)));
                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();
                    break;
            }
               
        }

        /// <summary>
        /// Swaps the content container and the loading animation. With show true, the content fades
        /// out and the indicator appears; with show false, the reverse happens. Visibility is set
        /// right after each StartAnimation, so the final state applies at once while the fade
        /// plays.
        /// </summary>
        private void ShowLoading(bool show)
        {
            Animation animation_show = AnimationUtils.LoadAnimation(this, Resource.Animation.animacion_fade_show_fast);
            Animation animation_hide = AnimationUtils.LoadAnimation(this, Resource.Animation.animacion_fade_hide_fast);

            if (show)
            {
                // The view is made visible before the hide animation starts so the fade-out has
                // something to draw, and it is then set to Gone as its final state.
                contenedor.Visibility = ViewStates.Visible;
                contenedor.StartAnimation(animation_hide);
                contenedor.Visibility = ViewStates.Gone;

                loadingIndicator.Visibility = ViewStates.Gone;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;

                loadingIndicator.StartAnimation(animation_show);
                loadingIndicator.Visibility = ViewStates.Visible;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
            }
            else
            {
                contenedor.Visibility = ViewStates.Gone;

                contenedor.StartAnimation(animation_show);
                contenedor.Visibility = ViewStates.Visible;

                loadingIndicator.Visibility = ViewStates.Visible;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;

                loadingIndicator.StartAnimation(animation_hide);
                loadingIndicator.Visibility = ViewStates.Gone;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Builds a complete HTML page from the package's title and content strings. Dark mode uses
        /// 2rem body padding, white text and white headings. Light mode uses 1rem padding and black
        /// headings. Title and content are inserted without escaping, so any markup in those
        /// resources is rendered as HTML.
        /// </summary>
        private string createHtmlStringAcercaDe(bool esModoOscuro)
        {
            string title = "";
            string content = "";
            string packageName = this.PackageName;
            if (packageName.Equals("cl.fenbetor.pelrefenfamilia") || packageName.Equals("com.fenbetor.pelrefenfamilia.huawei"))
            {
                title = this.Resources.GetString(Resource.String.acercaDeTitleEF);
                content = this.Resources.GetString(Resource.String.acercaDeContentEF);
            }
            else
            {
                title = this.Resources.GetString(Resource.String.acercaDeTitleSNM);
                content = this.Resources.GetString(Resource.String.acercaDeContentSNM);
            }

            // Inside the verbatim literal, doubled quotes produce attribute quotes. The ternary
            // expressions splice mode-specific CSS between the literal segments.
            string htmlString = @"
				<!DOCTYPE html>
				<html lang=""en"">
				<head>
					<meta charset=""UTF-8"">
					<title>SchoolNet Mobile</title>
					<style>
						html {
						font-size: 14px;
						text-rendering: optimizeLegibility;
						-moz-osx-font-smoothing: grayscale;
						}
						body {
						  font-family: Helvetica, Arial, sans-serif;
						  padding: " + (esModoOscuro ? "2rem" : "1rem") + @";
						  text-align: justify;
						  " + (esModoOscuro ? "color: white;" : "") + @"
						}
						h2 {
							padding: 10px 0;
							font-weight: bold;
							color: " + (esModoOscuro ? "#ffffff" : "#000000") + @";
							font -size: 1.5em;
							text-transform: uppercase;
							font-family: Arial, Helvetica, sans-serif;
						}
						.ef-spacing {
							padding: 1rem;
						}
						h3 {
							color: #15549C;
						}
					</style>
					<meta name=""viewport"" content=""width=device-width, initial-scale=1.0"">	
				</head>
				<body>
					<section class=""ef-spacing"">
						<h2>" + title + @"</h2>
		
						<p>" + content + @"</p>
					</section>
				</body>
				</html>
				";

            return htmlString;
        }
        /// <summary>
        /// Parses the look-and-feel primary hex color, keeps it in _colorPrincipal, and applies it
        /// to the status bar, toolbar and loading panel. Color.ParseColor throws on a malformed hex
        /// string.
        /// </summary>
        void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors lookAndFeelColors = LookAndFeelUtils.GenerateLookAndFeel(this);

            Color colorP = Color.ParseColor(lookAndFeelColors.PrincipalHexColor);
            _colorPrincipal = colorP;

            var window = Window;

            // The window must have DrawsSystemBarBackgrounds set for SetStatusBarColor to take
            // effect.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(colorP);
            mToolbar.SetBackgroundColor(colorP);
            contenedor_acerca_de.SetBackgroundColor(Resources.GetColor(Resource.Color.background_acerca_de));
            linearLayoutLoadingIndicator.SetBackgroundColor(colorP);
        }
    }
}
