/*
 * Shows the devices linked to the user's account in a pull-to-refresh list. OnCreate builds the
 * screen and starts LoadTablaNotificaciones. That method shows a loading animation and asks a
 * MiCuentaController for the devices. It then replaces dispositivosList with what the controller
 * holds and, on the UI thread, attaches a new nested MiCuentaListAdapter and hides the animation.
 * The adapter keeps no list of its own and reads the activity's dispositivosList on each call, so
 * that field is the state both classes share. Theme and colours depend on the app's package name,
 * with optional custom colours.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using Android.Content;
using System;
using System.Collections.Generic;
using ZalvoTra.AL;
using ZalvoTra;
using Com.Airbnb.Lottie;
using Android.Graphics;
using System.Threading.Tasks;

namespace ZalvoTra.AndroidPlatform
{
    [Activity(Label = "miCuenta_listarDisp", ScreenOrientation = ScreenOrientation.Portrait)]
    public class miCuenta_listarDisp : AppCompatActivity
    {
        LinearLayout linearLayoutListarDispositivos;
        LinearLayout layoutdatos;
        EditText fecha_txt;
        EditText so_txt;
        Button btnEnviar;
        ProgressDialog loadingDialog;
        bool loading;
        Usuario session;
        MiCuentaListAdapter listAdapter;
        MiCuentaController micuentaController;
        /// <summary>
        /// Read directly by the nested adapter through its ct reference; each load assigns a new
        /// list to this field rather than refilling it.
        /// </summary>
        List<DispositivosAsociados> dispositivosList;

        private string screenName = "Modulo_Mi_Cuenta_Listar_Dispositivos";
        ListView listView;
        LinearLayout linearLayout_animation_list_loading;
        LinearLayout contenedor;
        TextView nombreHijo;
        CustomSwipeRefresh refresher;
        View noInternetConnection;
        LottieAnimationView loadingIndicator;
        /// <summary>
        /// True from the start of a load until the UI-thread callback at its end resets it.
        /// </summary>
        bool CargandoDatos = false;
        AndroidX.AppCompat.Widget.Toolbar mToolbar;

        protected override void OnCreate(Bundle bundle)
        {
            // The theme has to be set before base.OnCreate and SetContentView so the inflated
            // views pick up its styles.
            SetTema();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.miCuenta_listarDisp);

            Utils.setContextCulture(this);

            linearLayoutListarDispositivos = FindViewById<LinearLayout>(Resource.Id.linearLayoutListarDispositivos);

            listView = FindViewById<ListView>(Resource.Id.listView);
            contenedor = FindViewById<LinearLayout>(Resource.Id.contenedor);
            refresher = FindViewById<CustomSwipeRefresh>(Resource.Id.refresher);
            linearLayout_animation_list_loading = FindViewById<LinearLayout>(Resource.Id.linearLayout_animation_list_loading);
            loadingIndicator = FindViewById<LottieAnimationView>(Resource.Id.loadingIndicatorListar);
            refresher.SetListView(listView);

            // Must come after SetContentView, because it looks the toolbar up in the inflated
            // layout.
            SetTitleFragment(Resources.GetString(Resource.String.sidebar_miCuenta_dispositivos));

            // Started without awaiting: OnCreate carries on while the fetch runs, and the method
            // updates the list and indicator itself through RunOnUiThread when done.
            LoadTablaNotificaciones(true);
            // Gives the shared list an initial empty value.
            dispositivosList = new List<DispositivosAsociados>();
            refresher.SetColorScheme(new int[] { Resource.Color.colorPrimary });
            // A pull to refresh reruns the same load cycle, which also clears the refresher's
            // spinner at the end.
            refresher.Refresh += refreshHandle;

            Toolbar();
            // Runs after Toolbar() so mToolbar is already set when the colours are applied.
            SetColores();
        }

        //***************************************************************************************************
        // TOOLBAR
        //***************************************************************************************************
        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.ToolBar);
            SetSupportActionBar(mToolbar);
            // The menu icon stands in for the usual back arrow; tapping it raises the Home item
            // handled in OnOptionsItemSelected.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_menu);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        public void SetTitleFragment(string title)
        {
            // The title TextView lives inside the custom toolbar, so it is found through the
            // toolbar rather than the activity.
            TextView tvTitle = (TextView)FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.ToolBar).FindViewById(Resource.Id.toolbar_title);
            tvTitle.Text = title;
            // Clearing the activity title keeps the support action bar from drawing its own title
            // next to the custom one.
            this.Title = string.Empty;
        }

        protected override void OnResume()
        {
            base.OnResume();
            UtilesFirebase utilesFirebase = new UtilesFirebase();
            // Runs on each return to the foreground, so every visit is reported to analytics under
            // screenName.
            utilesFirebase.trackFirebaseAnalytics(this, this, screenName);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // The Home button closes this screen and returns to whatever activity opened it.
                Finish();
                return true;
            }
            else
                return base.OnOptionsItemSelected(item);
        }
        /// <summary>
        /// One load cycle: flag the load, show the indicator, fetch through a fresh
        /// MiCuentaController, take its device list, then rebuild the adapter and hide the
        /// indicator on the UI thread.
        /// </summary>
        private async Task LoadTablaNotificaciones(bool forceSync = false)
        {
            CargandoDatos = true;
            RunOnUiThread(() =>
            {
                ShowLoading(true);
            });


            micuentaController = new ZalvoTra.AL.MiCuentaController();

            try
            {
                // An exception here is only written to the console; the finally block below still
                // runs.
                await micuentaController.listarDispositivos();
            }
            catch(System.Exception e)
            {
                System.Console.WriteLine("ListarDispViewController:LoadTablaDispositivos:Error: "+e);
            }
            finally
            {
                dispositivosList.Clear();
                System.Console.WriteLine("Limpia lista de dispositivos");
                // Runs whether the fetch succeeded or threw, so the screen shows whatever GetDisp
                // holds at that moment.
                dispositivosList = micuentaController.GetDisp();
                System.Console.Write("miCuentaController.getDisp -- Obtiene lista de dispositivos");
            }
            
                RunOnUiThread(() =>
                {
                    System.Console.WriteLine("ruinonUIthread para llenar la lista");
                    // A new adapter is assigned on each load so the ListView redraws from the
                    // newly assigned dispositivosList.
                    listView.Adapter = new MiCuentaListAdapter(this);
                    ShowLoading(false);
                    // Stops the pull-to-refresh spinner, whether the load came from OnCreate or
                    // from a pull.
                    refresher.Refreshing = false;
                    CargandoDatos = false;
                });
            
        }

        private void refreshHandle(object sender, System.EventArgs e)
        {
            LoadTablaNotificaciones(true);
        }

        /// <summary>
        /// Swaps the list container and the indicator using fade animations loaded from resources.
        /// With show true, it starts the indicator's frame animation, fades the container out and
        /// sets it Gone, then fades the indicator in and sets it Visible. With false, it does the
        /// reverse and stops the frame animation. Both calls come from RunOnUiThread blocks in
        /// LoadTablaNotificaciones, since they touch views.
        /// </summary>
        private void ShowLoading(bool show)
        {
            Android.Views.Animations.Animation inAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.fade_in);
            Android.Views.Animations.Animation outAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.fade_out);

            if (show)
            {
                ((Android.Graphics.Drawables.AnimationDrawable)loadingIndicator.Background).Start();
                contenedor.Visibility = ViewStates.Visible;
                contenedor.StartAnimation(outAnimation);
                contenedor.Visibility = ViewStates.Gone;
                loadingIndicator.Visibility = ViewStates.Gone;
                loadingIndicator.StartAnimation(inAnimation);
                loadingIndicator.Visibility = ViewStates.Visible;
            }
            else
            {
                contenedor.Visibility = ViewStates.Gone;
                contenedor.StartAnimation(inAnimation);
                contenedor.Visibility = ViewStates.Visible;
                loadingIndicator.Visibility = ViewStates.Visible;
                loadingIndicator.StartAnimation(outAnimation);
                loadingIndicator.Visibility = ViewStates.Gone;
                ((Android.Graphics.Drawables.AnimationDrawable)loadingIndicator.Background).Stop();
            }
        }
        //***************************************************************************************************
        // ANDROID LOOK AND FEEL
        //***************************************************************************************************
        private void SetTema()
        {
            string appIdentifier = PackageName;
            // Picks the theme by package name: the two listed pelrefen package names share one
            // style, and every other name, listed or not, gets calendarView_test.
            switch (appIdentifier)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    SetTheme(Resource.Style.calendarView_test);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                    SetTheme(Resource.Style.calendarView_pelrefen);
                    break;
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.calendarView_pelrefen);
                    break;
                default:
                    SetTheme(Resource.Style.calendarView_test);
                    break;
            }
        }

        /// <summary>
        /// Colours the toolbar, the loading panel and, for the gray variants, the page background,
        /// all chosen by package name. The gray cases use ?. on every view, so a view not found in
        /// the layout is skipped.
        /// </summary>
        private void SetColores()
        {
            string appIdentifier = PackageName;
            switch (appIdentifier)
            {
                case "cl.fenbetor.SchoolNet_Mobile":

                    mToolbar?.SetBackgroundColor(Resources.GetColor(Resource.Color.AzulMonse));
                    linearLayout_animation_list_loading?.SetBackgroundColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.AzulMonse)));




                    // Applied after the default blue, so custom colours replace it when
                    // showCustoColors() is true.
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;

                case "cl.fenbetor.pelrefenfamilia":
                    linearLayoutListarDispositivos?.SetBackgroundColor(Resources.GetColor(Resource.Color.grisMenu));
                    mToolbar?.SetBackgroundColor(Resources.GetColor(Resource.Color.grisLightVariant));
                    linearLayout_animation_list_loading?.SetBackgroundColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.grisLightVariant)));
                    break;

                case "com.fenbetor.pelrefenfamilia.huawei":
                    linearLayoutListarDispositivos?.SetBackgroundColor(Resources.GetColor(Resource.Color.grisMenu));
                    linearLayout_animation_list_loading?.SetBackgroundColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.grisLightVariant)));
                    mToolbar?.SetBackgroundColor(Resources.GetColor(Resource.Color.grisLightVariant)); // gris
                    break;

                default:

                    mToolbar?.SetBackgroundColor(Resources.GetColor(Resource.Color.AzulMonse));
                    linearLayout_animation_list_loading.SetBackgroundColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.AzulMonse)));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    break;
            }
        }

        /// <summary>
        /// Builds colours from LookAndFeelUtils and applies the primary one to the status bar,
        /// toolbar and loading panel; the page background stays grisMenu.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors ltf = LookAndFeelUtils.GenerateLookAndFeel(this);
            Android.Graphics.Color prim_col = Android.Graphics.Color.ParseColor(ltf.PrincipalHexColor);
            Android.Graphics.Color sec_col = Android.Graphics.Color.ParseColor(ltf.SelectedHexColor);
            Android.Graphics.Color dark_col = Android.Graphics.Color.ParseColor(ltf.DarkHexColor);
            Android.Views.Window window = this.Window;
            // The window has to draw system bar backgrounds for SetStatusBarColor to take effect.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(prim_col);

            mToolbar?.SetBackgroundColor(prim_col);
            linearLayoutListarDispositivos?.SetBackgroundColor(Resources.GetColor(Resource.Color.grisMenu));
            linearLayout_animation_list_loading?.SetBackgroundColor(prim_col);
        }
        /// <summary>
        /// Adapter nested in the activity so it can read the activity's private dispositivosList
        /// through ct; it keeps no copy, so Count and the indexer always reflect the field's
        /// current list.
        /// </summary>
        public class MiCuentaListAdapter : BaseAdapter<DispositivosAsociados>
        {
            private miCuenta_listarDisp ct;
            private MiCuentaController miCuentaController = new MiCuentaController();
            public MiCuentaListAdapter(miCuenta_listarDisp ct) : base()
            {
                this.ct = ct;
            }
            public override DispositivosAsociados this[int position] {
                get {
                    return ct.dispositivosList[position];
                }
            }
            public override long GetItemId(int position)
            {
                return position;
            }
            public override int Count
            {
                get { return ct.dispositivosList.Count; }
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View view = convertView;

                if (view == null)
                {
                    // Inflate only when Android has no recycled row to hand over.
                    view = ct.LayoutInflater.Inflate(Resource.Layout.item_cuenta_dispositivos, null);
                }

                TextView tipo_dispositivo = view.FindViewById<TextView>(Resource.Id.tipo_dispositivo);
                TextView fecha_txt = view.FindViewById<TextView>(Resource.Id.fecha_ultimo_login);
                TextView nombre_txt = view.FindViewById<TextView>(Resource.Id.nombre_dispositivo);
                ImageView icono = view.FindViewById<ImageView>(Resource.Id.icono_dispositivo);


                if (ct.dispositivosList.Count > 0 && ct.dispositivosList != null)
                {
                    var Dispositivo = ct.dispositivosList[position];

                    // The row is filled only when the item is non-null and this adapter's own
                    // MiCuentaController also returns a non-null list from GetDisp; otherwise the
                    // layout is returned as inflated or as recycled.
                    if (Dispositivo != null && miCuentaController.GetDisp() != null)
                    {
                        var ultimaFechaRegistrada = Dispositivo.last_conn.ToString();

                        var nombreDispositivo = Dispositivo.nombre_disp;
                        var so = Dispositivo.os.ToString();

                        System.Console.WriteLine("NOMBRE DE DISPOSITIVO:: "+so);
                        System.Console.WriteLine("ULTIMA FECHA REGISTRADA:: "+ultimaFechaRegistrada);
                        
                        // A missing last connection shows up either as the text "null" or as an
                        // empty string; both display the no_disp_ultima_fecha message instead of a
                        // date.
                        if (ultimaFechaRegistrada.Equals("null") || ultimaFechaRegistrada == "".ToString())
                        {
                            fecha_txt.Text = ct.Resources.GetString(Resource.String.no_disp_ultima_fecha);
                        }
                        else
                        {
                            fecha_txt.Text = ultimaFechaRegistrada;
                        }
                        // A missing device name falls back to the same no_disp_ultima_fecha string
                        // used for the date.
                        if(nombreDispositivo == null)
                        {
                            nombre_txt.Text = ct.Resources.GetString(Resource.String.no_disp_ultima_fecha);
                        }
                        else
                        {
                            nombre_txt.Text = nombreDispositivo;
                        }
                        
                        // Only the exact lowercase values "android" and "ios" set an icon; any
                        // other value leaves the ImageView with whatever image the layout or a
                        // reused row already had.
                        if (so == "android")
                        {
                            int myIcon2 = Resource.Mipmap.android;
                            icono.SetImageResource(myIcon2);
                        }
                        else if(so == "ios")
                        {
                            int myIcon2 = Resource.Mipmap.ios;
                            icono.SetImageResource(myIcon2);
                        }
                    }


                }
                return view;
            }
        }
    }
}
