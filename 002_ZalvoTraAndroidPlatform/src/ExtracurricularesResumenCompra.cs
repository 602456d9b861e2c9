/*
 * Shows the extracurricular cart, lets the user remove activities and opens the payment screen.
 * Every load and every delete runs on a ThreadPool worker that calls the controller synchronously
 * and then returns to the UI thread. There ActualizarVista copies the controller's
 * CartActivitiesList into carro and refreshes the adapter, the empty state, the pay button and the
 * total. mustReload is set after any delete, when a payment starts and when a payment result asks
 * for a reload, and Terminar turns it into the result for the caller.
 */
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Button;
using ZalvoTra.AL;
using Color = Android.Graphics.Color;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Carro de compras de extracurriculares: lista CartActivitiesList, quita actividades y abre el
    /// pago en ECPaymentWebViewActivity. Devuelve Ok con MUST_RELOAD cuando el carro cambió, para que
    /// Extracurriculares recargue.
    /// </summary>
    [Activity(Label = "@string/sidebar_extracurriculares", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ExtracurricularesResumenCompra : AppCompatActivity
    {
        /// <summary>
        /// Clave del extra de resultado; la misma que Extracurriculares.MUST_RELOAD.
        /// </summary>
        public static string MUST_RELOAD = "MUST_RELOAD";
        /// <summary>
        /// Matched in OnActivityResult to recognise the return from the payment screen.
        /// </summary>
        private const int PAGO_REQUEST_CODE = 1;
        private const string screenName = "Resumen_Compra_Modulo_Extracurriculares";

        private ExtracurricularesController dataLayer;
        private ExtracurricularesResumenCompraAdapter mAdapter;
        private RecyclerView rv_resumen_compra;
        private TextView totalText;
        private MaterialButton botonPagar;
        private LinearLayout ll_resumen_emptystate;
        private LinearLayout ll_resumen_animation_loading;
        private LinearLayout ll_resumen_contenido;
        private Toolbar mToolbar;
        private bool mustReload;
        /// <summary>What the list shows: copied from the controller's list on the UI thread, so a reload running
        /// on a worker never changes the rows while they are drawn.</summary>
        private readonly List<ExtracurricularCartActivity> carro = new List<ExtracurricularCartActivity>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme must be applied before base.OnCreate and SetContentView so that the
            // inflated views use it.
            SetTema();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ec_resumen_compra);
            Utils.setContextCulture(this);
            Title = string.Empty;

            dataLayer = ExtracurricularesController.Instance;
            rv_resumen_compra = FindViewById<RecyclerView>(Resource.Id.rv_resumen_compra);
            totalText = FindViewById<TextView>(Resource.Id.totalText);
            botonPagar = FindViewById<MaterialButton>(Resource.Id.botonPagar);
            ll_resumen_emptystate = FindViewById<LinearLayout>(Resource.Id.ll_resumen_emptystate);
            ll_resumen_animation_loading = FindViewById<LinearLayout>(Resource.Id.ll_resumen_animation_loading);
            ll_resumen_contenido = FindViewById<LinearLayout>(Resource.Id.ll_resumen_contenido);
            FindViewById<TextView>(Resource.Id.toolbarTitle).Text = Resources.GetString(Resource.String.extracurriculares_error_carrito_title);

            // Toolbar assigns mToolbar, which SetColores colors next, so this order must be kept.
            Toolbar();
            SetColores();
            new EstadisticasController().registrarEstadistica(ExtracurricularesController.CODIGO, "resumen_compra");

            rv_resumen_compra.SetLayoutManager(new LinearLayoutManager(this));
            // The adapter gets carro itself, so the Clear and AddRange in ActualizarVista change
            // what it shows once NotifyDataSetChanged runs.
            mAdapter = new ExtracurricularesResumenCompraAdapter(carro);
            mAdapter.ItemClick += OnDeleteClick;
            rv_resumen_compra.SetAdapter(mAdapter);
            botonPagar.Click += (sender, e) => Pagar();

            // The first load runs on a worker because getCartActivities blocks until it finishes.
            ThreadPool.QueueUserWorkItem(o => cargaDatos());
        }

        protected override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);
        }

        private void Toolbar()
        {
            mToolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_white_24px);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Terminar();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // Back goes through Terminar instead of the base handler, so the reload result is
            // returned this way too.
            Terminar();
        }

        private void Terminar()
        {
            // When nothing changed no result is set, and the caller receives Android's default
            // canceled result.
            if (mustReload)
            {
                Intent data = new Intent();
                data.PutExtra(MUST_RELOAD, true);
                SetResult(Result.Ok, data);
            }
            Finish();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Al volver del pago el carro puede haber cambiado, así que se vuelve a pedir.
            if (requestCode == PAGO_REQUEST_CODE && resultCode == Result.Ok && data != null && data.GetBooleanExtra(MUST_RELOAD, false))
            {
                // The caller is also told to reload, since the cart changed while payment was
                // open.
                mustReload = true;
                ThreadPool.QueueUserWorkItem(o => cargaDatos());
            }
        }

        /// <summary>
        /// getCartActivities devuelve true cuando falla; la lista queda con lo último guardado.
        /// </summary>
        private void cargaDatos()
        {
            // The loading panel is shown on the UI thread before the blocking call on this worker.
            RunOnUiThread(() => ShowLoading(true));
            bool error = dataLayer.getCartActivities();
            RunOnUiThread(() =>
            {
                if (error)
                    Toast.MakeText(this, Resource.String.extracurriculares_recarga_error, ToastLength.Long).Show();
                // The view is rebuilt after a failure as well, from whatever list the controller
                // still holds.
                ActualizarVista();
                ShowLoading(false);
            });
        }

        private void ActualizarVista()
        {
            // Runs only on the UI thread, and this is the only place where carro is replaced.
            carro.Clear();
            carro.AddRange(dataLayer.CartActivitiesList);
            mAdapter.NotifyDataSetChanged();
            bool vacio = carro.Count == 0;
            ll_resumen_emptystate.Visibility = vacio ? ViewStates.Visible : ViewStates.Gone;
            rv_resumen_compra.Visibility = vacio ? ViewStates.Gone : ViewStates.Visible;
            botonPagar.Enabled = !vacio;
            // The total comes from the first item, the same one Pagar uses. An empty cart shows no
            // total and disables paying.
            totalText.Text = vacio ? "" : string.Format(Resources.GetString(Resource.String.extracurriculares_total_pagar), carro[0].FormatedTotalToPay);
        }

        private void OnDeleteClick(object sender, int position)
        {
            // The item is captured when the dialog opens, so the delete acts on it even if a
            // reload later shifts the positions.
            ExtracurricularCartActivity actividad = carro[position];
            var alert = new AlertDialog.Builder(this);
            alert.SetTitle(Resources.GetString(Resource.String.extracurriculares_cta_quitarcarro));
            alert.SetMessage("\"" + actividad.ActivityName + "\"");
            alert.SetNegativeButton(Resource.String.cancelar, (a, c) => alert.Dispose());
            alert.SetPositiveButton(Resources.GetString(Resource.String.aceptar), (a, c) =>
            {
                alert.Dispose();
                ShowLoading(true);
                ThreadPool.QueueUserWorkItem(o =>
                {
                    // The delete runs on a worker. mustReload is set even when the delete fails,
                    // so the caller reloads in either case.
                    bool error = dataLayer.DeleteCartActivity(actividad);
                    mustReload = true;
                    RunOnUiThread(() =>
                    {
                        if (error)
                            Toast.MakeText(this, Resource.String.mensajeerror, ToastLength.Long).Show();
                        // The rows are rebuilt from CartActivitiesList as the controller left it
                        // after the delete.
                        ActualizarVista();
                        ShowLoading(false);
                    });
                });
            });
            alert.Show();
        }

        /// <summary>
        /// El pago es por apoderado: el primer ítem trae el total del carro y la moneda.
        /// </summary>
        private void Pagar()
        {
            // Returns at once for an empty cart; ActualizarVista also disables the button in that
            // case.
            if (carro.Count == 0)
                return;
            ExtracurricularCartActivity primera = carro[0];
            Intent intent = new Intent(this, typeof(ECPaymentWebViewActivity));
            // The payment URL is built from the first item's UUID_parent, UUID_child, TotalToPay
            // and ISO.
            intent.PutExtra("UrlInvocacion", dataLayer.GetECPayUrl(primera.UUID_parent, primera.UUID_child, primera.TotalToPay, primera.ISO));
            // Set before leaving, so the caller reloads even if the payment screen returns without
            // a result.
            mustReload = true;
            StartActivityForResult(intent, PAGO_REQUEST_CODE);
        }

        private void ShowLoading(bool show)
        {
            ll_resumen_contenido.Visibility = show ? ViewStates.Gone : ViewStates.Visible;
            // The content and the loading panel are exclusive: exactly one of them is visible.
            ll_resumen_animation_loading.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
        }

        private void SetTema()
        {
            // Same two package names as SetColores; any other package gets Theme_ODTheme.
            switch (PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.Theme_FamiliaTheme);
                    break;
                default:
                    SetTheme(Resource.Style.Theme_ODTheme);
                    break;
            }
        }

        private void SetColores()
        {
            switch (PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.snFamColor));
                    ll_resumen_animation_loading.SetBackgroundColor(Resources.GetColor(Resource.Color.snFamColor));
                    break;
                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.snOdColor));
                    ll_resumen_animation_loading.SetBackgroundColor(Resources.GetColor(Resource.Color.snOdColor));
                    // Custom look-and-feel colors apply only outside the two listed packages, and
                    // they override the default colors just set.
                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();
                    break;
            }
        }

        private void SetCustomColors()
        {
            var lookandfeel = LookAndFeelUtils.GenerateLookAndFeel(this);
            Color colorPrincipal = Color.ParseColor(lookandfeel.PrincipalHexColor);
            // Without this flag the status bar color set on the next line would not be drawn.
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Window.SetStatusBarColor(colorPrincipal);
            mToolbar.SetBackgroundColor(colorPrincipal);
            ll_resumen_animation_loading.SetBackgroundColor(colorPrincipal);
        }
    }
}
