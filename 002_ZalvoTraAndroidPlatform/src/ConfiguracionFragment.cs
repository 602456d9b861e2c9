/*
 * Builds the settings screen. OnCreateView inflates the layout, caches its views, tints them
 * according to the installed package name, restores the saved theme tab and wires click handlers
 * for account, legal pages, session close, password change and language. The light/dark/system
 * choice is stored under "aspecto" in the "datos_aspecto" preferences and applied through
 * AppCompatDelegate.DefaultNightMode. The shared flag field stops the tab selection made while
 * restoring that value from being saved back. Picking a language persists it and restarts
 * ContainerActivity, while the package name decides colors, the language list, separator tint and
 * whether the account row or the password row is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.AppBar;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Tabs;
using ZalvoTra.AL;
using static Android.App.ActionBar;
using AndroidX.RecyclerView.Widget;
using Android.Text;
using Android.App;
using ZalvoTra;
using Android.Webkit;
using Android.Content;
using PhoneNumbers;
using ZalvoTra.ControllerRealm;
using VariablesGlobalesController = ZalvoTra.ControllerRealm.VariablesGlobalesController;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Java.Util;
using AndroidX.Fragment.App;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Tab changes reach Tabs_aspecto_TabSelected through the TabSelected event subscribed in
    /// Aspecto. The interface methods OnTabSelected and OnClick hold similar theme-saving logic,
    /// and they also call Activity.Recreate.
    /// </summary>
    public class ConfiguracionFragment : AndroidX.Fragment.App.Fragment, TabLayout.IOnTabSelectedListener, View.IOnClickListener
    {
        /// <summary>
        /// Written under the "seccion" key of the "datos_configuracion" preferences every time a
        /// theme choice is saved.
        /// </summary>
        public const string SECCION = "configuracion";
        private ConfiguracionController dataLayer;
        private bool cargandoDatos;
        /// <summary>
        /// Stays false until the first tab selection after the view is built has gone by, or is set
        /// early when the saved theme is light. While it is false, the tab handlers skip saving, so
        /// restoring the tab does not rewrite the preferences.
        /// </summary>
        private bool flag;
        string screenName = "Modulo_Configuracion";

        //Elementos de la V.
        private Button buttonClaro;
        private ImageView loadingIndicator;
        private TextView Text2;
        private ListView listView;
        private LinearLayout contenedor;
        private LinearLayout reportarproblemaBtn;
        private LinearLayout linearLayoutConfiguracion;
        private ArrayList paises;
        private LinearLayout linearlayoutCerrarSesionBtn;
        private LinearLayout linearlayoutMiCuentaBtn;
        private LinearLayout linearlayoutPoliticaBtn;
        private LinearLayout linearlayoutCondicionBtn;
        private LinearLayout linearlayoutAcercaDeBtn;
        private LinearLayout linearLayoutCambiarPassword;
        private TabLayout tabs_aspecto;
        private TabItem tabItem_claro;
        private TabItem tabItem_oscuro;
        private TabItem tabItem_sistema;
        private View noInternetConnection;
        private LinearLayout selectoridioma;
        private TextView idiomasLabel;
        private ImageView iv_config_flag;

        /// <summary>
        /// Style resource id for the language dialog. It is set by SetColores, so SetColores must
        /// run before IdiomasLabel_Click can build the dialog.
        /// </summary>
        private int themeDialogColor;
        private VariablesSesionController vs;
        private VariablesGlobalesController vg;
        private LoginController loginDataLayer;
        private Action<string> afterCloseSession;
        /// <summary>
        /// Taken from the container in OnCreateView. Every package-name check and preferences read
        /// in this class goes through it.
        /// </summary>
        private Context _thiscontext;
        /// <summary>
        /// These three colors are filled by SetColores only in its first branch, or by
        /// SetCustomColors; other branches leave them unset.
        /// </summary>
        private Android.Graphics.Color _colorPrincipal;
        private Android.Graphics.Color _colorSeleccionado;
        private Android.Graphics.Color _colorFooter;


        public override void OnActivityCreated(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        public override void OnResume()
        {
            base.OnResume();
            UtilesFirebase c = new UtilesFirebase();

            // Reports this screen's name to the analytics helper each time the fragment resumes,
            // not only on first creation.
            c.trackFirebaseAnalytics(_thiscontext, (Activity)this.Activity, screenName);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.loginDataLayer = LoginController.Instance;
            // Must be assigned before Separator, SetColores and Aspecto run, because each of them
            // reads the package name or preferences through this context.
            this._thiscontext = container.Context;
            this.vs = new VariablesSesionController();
            this.vg = new VariablesGlobalesController();

            View rootView = inflater.Inflate(Resource.Layout.configuracion, container, false);

            buttonClaro = rootView.FindViewById<Button>(Resource.Id.button_tema_Claro);
            linearLayoutConfiguracion = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutConfiguracion);
            listView = rootView.FindViewById<ListView>(Resource.Id.listViewImplem);
            contenedor = rootView.FindViewById<LinearLayout>(Resource.Id.contenedor);
            WebView webview = rootView.FindViewById<WebView>(Resource.Id.configurationWebView);
            WebView webview2 = rootView.FindViewById<WebView>(Resource.Id.configurationWebView2);

            TextView versionTextView = rootView.FindViewById<TextView>(Resource.Id.versionTextView);
            var context = (Activity)this.Activity;
            // The installed version name is read from the package manager and shown as-is.
            String version = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            versionTextView.Text = version;

            selectoridioma = rootView.FindViewById<LinearLayout> (Resource.Id.selectoridioma);
            linearlayoutCerrarSesionBtn = rootView.FindViewById<LinearLayout>(Resource.Id.linearlayoutCerrarSesionBtn);
            linearlayoutMiCuentaBtn = rootView.FindViewById<LinearLayout>(Resource.Id.linearlayoutMiCuentaBtn);
            linearlayoutPoliticaBtn = rootView.FindViewById<LinearLayout>(Resource.Id.linearlayoutPoliticaBtn);
            linearlayoutCondicionBtn = rootView.FindViewById<LinearLayout>(Resource.Id.linearlayoutCondicionBtn);
            linearlayoutAcercaDeBtn = rootView.FindViewById<LinearLayout>(Resource.Id.linearlayoutAcercaDeBtn);
            linearLayoutCambiarPassword = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutCambiarPassword);
            tabs_aspecto = rootView.FindViewById<TabLayout>(Resource.Id.tabs_aspecto);
            tabItem_claro = rootView.FindViewById<TabItem>(Resource.Id.tabItem_claro);
            tabItem_oscuro = rootView.FindViewById<TabItem>(Resource.Id.tabItem_oscuro);
            tabItem_sistema = rootView.FindViewById<TabItem>(Resource.Id.tabItem_sistema);

            idiomasLabel = rootView.FindViewById<TextView> (Resource.Id.idiomasLabel);
            iv_config_flag = rootView.FindViewById<ImageView> (Resource.Id.iv_config_flag);

            // The order matters. All views must be found before these calls, and Aspecto
            // subscribes its handler before selecting a tab, so restoring the saved theme already
            // passes through the handler while flag is still false.
            Separator(rootView);

            SetColores();
            Aspecto();

            // Inflated without a parent and then inserted as the root's first child. Its reload
            // button only hides the view again and triggers no retry.
            noInternetConnection = inflater.Inflate(Resource.Layout.no_internet_connection, null, false);
            ((ViewGroup)rootView).AddView(noInternetConnection, 0);

            noInternetConnection.FindViewById<Button>(Resource.Id.reloadButton).Click += delegate (object sender, EventArgs e)
            {
                noInternetConnection.Visibility = ViewStates.Gone;
            };

            // The local named flag is a Drawable and shadows the bool field only inside this
            // method. The label shows the same culture string used to look up the flag image.
            string selectedLanguage = Utils.getSelectedCulture(vg);
            Drawable flag = Utils.GetCountryFlag(selectedLanguage);

            iv_config_flag.SetImageDrawable(flag);
            idiomasLabel.Text = selectedLanguage;

            idiomasLabel.Click += IdiomasLabel_Click;

            Acciones();

            // Both package names mark the same app variant. That variant shows the password-change
            // row and hides the account row; every other package gets the reverse.
            bool isFenbetorApp = _thiscontext.PackageName == "cl.fenbetor.pelrefenfamilia" || _thiscontext.PackageName == "com.fenbetor.pelrefenfamilia.huawei";


            linearLayoutCambiarPassword.Visibility = isFenbetorApp ? ViewStates.Visible : ViewStates.Gone;
            linearlayoutMiCuentaBtn.Visibility = isFenbetorApp ? ViewStates.Gone : ViewStates.Visible;




            return rootView;
        }

        private void IdiomasLabel_Click (object sender, EventArgs e)
        {
            // The dialog style comes from themeDialogColor, which SetColores chose per package.
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(_thiscontext,themeDialogColor);
            builder.SetCancelable(true);

            String[] myResArray;

            // The same package check as elsewhere picks which string array of languages is
            // offered.
            if ("cl.fenbetor.pelrefenfamilia".Equals(_thiscontext.PackageName) || "com.fenbetor.pelrefenfamilia.huawei".Equals(_thiscontext.PackageName))
            {
                myResArray = Resources.GetStringArray(Resource.Array.Idiomas_Fenbetor);
            }
            else

            {
                myResArray = Resources.GetStringArray(Resource.Array.Idiomas);
            }

            List<string> myResArrayList = myResArray.ToList();

            // o.Which is the index of the tapped row. It matches myResArrayList because the
            // adapter is built from that same list.
            EventHandler<DialogClickEventArgs> actionHandler = (s, o) =>
            {
                var item = myResArrayList[o.Which];
                seleccionIdioma(item);
            };

            IdiomasAdapter itemAdapter = new IdiomasAdapter(_thiscontext, myResArrayList);
            builder.SetAdapter(itemAdapter, actionHandler);

            builder.Show();

        }

        private void seleccionIdioma(string item)
        {

            // A null item does nothing: nothing is persisted and no restart happens.
            if (item != null)
            {
                Intent intent = new Intent(Activity, typeof(ContainerActivity));

                // The language is saved before the current activity finishes and the new
                // ContainerActivity starts, so the new activity starts with the new language
                // already stored.
                Utils.SetPersistentLanguage(vg, item);

                Activity.Finish();

                StartActivity(intent);
            }
        }

        private void Acciones()
        {
            linearlayoutMiCuentaBtn.Click += delegate
            {
                Intent intent = new Intent(Activity, typeof(MiCuentaActivity));

                StartActivity(intent);
            };

            linearlayoutAcercaDeBtn.Click += delegate
            {
                Intent intent = new Intent(Activity, typeof(AcercaDeActivity));

                StartActivity(intent);
            };


            linearlayoutCondicionBtn.Click += delegate
            {
                Intent intent = new Intent(Activity, typeof(webviewDetalleCondiciones));

                StartActivity(intent);
            };

            linearlayoutPoliticaBtn.Click += delegate
            {
                Intent intent = new Intent(Activity, typeof(webviewDetallePolitica));

                StartActivity(intent);
            };

            linearlayoutCerrarSesionBtn.Click += delegate
            {
                System.Console.WriteLine("linearlayoutCerrarSesionBtn...");
                ((ContainerActivity)Activity).closeSession();
            };

            linearLayoutCambiarPassword.Click += delegate
            {

                // When getColegiosGoogle returns at least one entry, changing the password is
                // refused with a long toast instead of opening the change screen.
                if (loginDataLayer.getColegiosGoogle().Count > 0)
                {
                    Toast.MakeText(Activity, Resource.String.mi_cuenta_olvide_cambio_contrasenia_no_disponible, ToastLength.Long).Show();
                }
                else
                {
                    Intent intent = new Intent(Activity, typeof(miCuenta_cambioContrasena));
                    StartActivity(intent);
                }

            };




        }

        private void Aspecto()
        {

            // Removing before adding leaves exactly one subscription, even if Aspecto runs more
            // than once on the same TabLayout.
            tabs_aspecto.TabSelected-= Tabs_aspecto_TabSelected;
            tabs_aspecto.TabSelected += Tabs_aspecto_TabSelected;

            // With nothing stored, the value is "default", which maps to tab 2 (follow system).
            string aspecto = _thiscontext.GetSharedPreferences("datos_aspecto", FileCreationMode.Private).GetString("aspecto", "default");

            int position = 0;

            // For example, a stored "oscuro" gives position 1. An unrecognized string keeps
            // position 0 and leaves flag unchanged.
            switch (aspecto)
            {


                case "claro":
                    position = 0;
                    // Only the light theme sets flag here. If tab 0 is already selected, Select()
                    // counts as a reselection and raises no TabSelected, so without this the
                    // user's first real choice would be skipped.
                    flag = true;
                    break;

                case "oscuro":
                    position = 1;
                    break;

                case "default":
                    position = 2;
                    break;


            }


            // For positions 1 and 2, this raises TabSelected while flag is false. The handler then
            // only flips flag to true and writes nothing.
            tabs_aspecto.GetTabAt(position).Select();
        }

        private void Separator(View rootView)
        {
            // Holds one view per id below, ten in each array. The loop relies on both arrays
            // having the same length.
            View[] myView = new View[10];
            int[] viewIds = {
            Resource.Id.View1_sep,
            Resource.Id.View3_sep,
            Resource.Id.View4_sep,
            Resource.Id.View5_sep,
            Resource.Id.View6_sep,
            Resource.Id.View7_sep,
            Resource.Id.View8_sep,
            Resource.Id.View9_sep,
            Resource.Id.View10_sep,
            Resource.Id.View2_sep
                };

            for (int i = 0; i < myView.Length; i++)
            {

                myView[i] = rootView.FindViewById<View>(viewIds[i]);
            }

            string packageName = _thiscontext.PackageName;

            // Separators are recolored only for the two variant package names; otherwise they keep
            // their layout color.
            if ((packageName == "cl.fenbetor.pelrefenfamilia") || (packageName == "com.fenbetor.pelrefenfamilia.huawei"))
            {
                for (int f = 0; f < myView.Length; f++)
                {

                    myView[f].SetBackgroundColor(Resources.GetColor(Resource.Color.separatorColorBluedark));
                }
            }
        }

        private void SetColores()
        {


            string packageName = _thiscontext.PackageName;

            // Three branches: one named package, the two variant packages sharing one branch, and
            // every other package.
            switch (packageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    themeDialogColor = Resource.Style.ThemeDialog;
                    tabs_aspecto.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.fenbetorApp_01));
                    tabs_aspecto.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                    tabs_aspecto.SetTabTextColors((int)Resources.GetColor(Resource.Color.colorPrimary), (int)Resources.GetColor(Resource.Color.colorPrimary));

                    _colorPrincipal = Resources.GetColor(Resource.Color.main_grade_color);
                    _colorFooter = Resources.GetColor(Resource.Color.main_grade_footer_color);
                    _colorSeleccionado = Resources.GetColor(Resource.Color.main_grade_color_selected);
                    
                    // When custom colors are enabled, SetCustomColors overwrites the indicator and
                    // the three color fields just set from resources.
                    if(LookAndFeelController.showCustoColors())
                    {
                       SetCustomColors();
                    }
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    // This branch also paints the whole settings container with the primary color
                    // and uses a different dialog style.
                    linearLayoutConfiguracion.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimary));
                    themeDialogColor = Resource.Style.ThemeDialogBlueFenbetor;
                    tabs_aspecto.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.fenbetorApp));
                    tabs_aspecto.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                    tabs_aspecto.SetTabTextColors((int)Resources.GetColor(Resource.Color.colorPrimary), (int)Resources.GetColor(Resource.Color.colorPrimary));

                    break;
                // Same tab styling as the first branch, but the three color fields stay unset
                // unless custom colors apply.
                default:
                    themeDialogColor = Resource.Style.ThemeDialog;
                    tabs_aspecto.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.fenbetorApp_01));
                    tabs_aspecto.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                    tabs_aspecto.SetTabTextColors((int)Resources.GetColor(Resource.Color.colorPrimary), (int)Resources.GetColor(Resource.Color.colorPrimary));
                    if(LookAndFeelController.showCustoColors())
                    {
                       SetCustomColors();
                    }
                    break;
            }
        }

        private void SetCustomColors()
        {
           LookAndFeelUtils.LookAndFeelColors customColors = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);
           // ParseColor accepts "#RRGGBB" or "#AARRGGBB" and throws on any other format, so each
           // hex string from the generated look and feel must use one of those forms.
           var pColor = Android.Graphics.Color.ParseColor(customColors.PrincipalHexColor);
           var sColor = Android.Graphics.Color.ParseColor(customColors.SelectedHexColor);
           var dColor = Android.Graphics.Color.ParseColor(customColors.DarkHexColor);
           
           _colorPrincipal = pColor;
           _colorFooter = dColor;
           _colorSeleccionado = sColor;
           
           // The Color is cast to its packed ARGB int, which is what the indicator setter takes.
           tabs_aspecto.SetSelectedTabIndicatorColor((int)_colorPrincipal);
           // The container background uses the primary resource color even when custom colors are
           // in effect.
           linearLayoutConfiguracion.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimary));
       }

        public void OnTabReselected(TabLayout.Tab tab)
        {

        }

        public void OnClick(View v)
        {
            // Forces the light theme with no check of flag, saves it the same way as the tab
            // handlers, then recreates the activity.
            ISharedPreferences datosAspecto = _thiscontext.GetSharedPreferences("datos_aspecto", FileCreationMode.Private);
            ISharedPreferences datosConfiguracion = _thiscontext.GetSharedPreferences("datos_configuracion", FileCreationMode.Private);

            ISharedPreferencesEditor editorAspecto = datosAspecto.Edit();
            ISharedPreferencesEditor editorConfiguracion = datosConfiguracion.Edit();

            editorAspecto.PutString("aspecto", "claro");
            editorAspecto.Commit();

            editorConfiguracion.PutString("seccion", SECCION);
            editorConfiguracion.Commit();

            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
            Activity.Recreate();
        }

        private void Tabs_aspecto_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            var tab = e.Tab;
            ISharedPreferences datosAspecto = _thiscontext.GetSharedPreferences("datos_aspecto", FileCreationMode.Private);
            ISharedPreferences datosConfiguracion = _thiscontext.GetSharedPreferences("datos_configuracion", FileCreationMode.Private);

            ISharedPreferencesEditor editorAspecto = datosAspecto.Edit();
            ISharedPreferencesEditor editorConfiguracion = datosConfiguracion.Edit();

            // Position maps to the saved string and night mode. For example, tab 1 stores "oscuro"
            // and sets ModeNightYes, while tab 2 stores "default" and sets ModeNightFollowSystem.
            switch (tab.Position)
            {
                case 0:

                    // Skipped during the first selection after restoring the saved tab, so the
                    // value just read is not written back.
                    if (flag == true)
                    {
                        editorAspecto.PutString("aspecto", "claro");
                        editorAspecto.Commit();

                        editorConfiguracion.PutString("seccion", SECCION);
                        editorConfiguracion.Commit();

                        AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
                    }
                    // Each case sets flag afterwards, so every later selection is saved.
                    flag = true;
                    break;

                case 1:
                    if (flag == true)
                    {
                        editorAspecto.PutString("aspecto", "oscuro");
                        editorAspecto.Commit();

                        editorConfiguracion.PutString("seccion", SECCION);
                        editorConfiguracion.Commit();

                        AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightYes;
                    }
                    flag = true;
                    break;

                case 2:
                    if (flag == true)
                    {
                        editorAspecto.PutString("aspecto", "default");
                        editorAspecto.Commit();

                        editorConfiguracion.PutString("seccion", SECCION);
                        editorConfiguracion.Commit();

                        AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightFollowSystem;
                    }
                    flag = true;
                    break;


            }
        }


        public void OnTabSelected(TabLayout.Tab tab)
        {
            // Unlike the event handler, this path recreates the activity after saving, so the new
            // mode is applied at once.
            if (flag == true)
            {
                ISharedPreferences datosAspecto = _thiscontext.GetSharedPreferences("datos_aspecto", FileCreationMode.Private);
                ISharedPreferences datosConfiguracion = _thiscontext.GetSharedPreferences("datos_configuracion", FileCreationMode.Private);

                ISharedPreferencesEditor editorAspecto = datosAspecto.Edit();
                ISharedPreferencesEditor editorConfiguracion = datosConfiguracion.Edit();

                switch (tab.Position)
                {
                    case 0:
                        editorAspecto.PutString("aspecto", "claro");
                        editorAspecto.Commit();

                        editorConfiguracion.PutString("seccion", SECCION);
                        editorConfiguracion.Commit();

                        AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
                        Activity.Recreate();
                        break;

                    case 1:
                        editorAspecto.PutString("aspecto", "oscuro");
                        editorAspecto.Commit();

                        editorConfiguracion.PutString("seccion", SECCION);
                        editorConfiguracion.Commit();

                        AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightYes;
                        Activity.Recreate();
                        break;

                    case 2:
                        editorAspecto.PutString("aspecto", "default");
                        editorAspecto.Commit();

                        editorConfiguracion.PutString("seccion", SECCION);
                        editorConfiguracion.Commit();

                        AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightFollowSystem;
                        Activity.Recreate();
                        break;
                }
            }

            // Set even when the save was skipped, so only the first call after the view is built
            // can be ignored.
            flag = true;

        }

        public void OnTabUnselected(TabLayout.Tab tab)
        {

        }
    }
}
