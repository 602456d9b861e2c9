/*
 * Shows the signed-in account and lets the user link another account to it. OnCreate binds the
 * views, themes them by package name and wires the buttons. OnResume calls setUIElements on every
 * return, so the labels and the linked-accounts list are read again from LoginController. The link
 * button awaits MiCuentaController.unificarCuenta and passes the reply to ProcesarUnificacion. It
 * then turns the returned Resource.String field name into a toast by reflection. ShowLoading has
 * to run before the await, because the handler later dismisses the loadingDialog field that
 * ShowLoading sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Newtonsoft.Json.Linq;
using ZalvoTra.AL;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// "Mi cuenta" from Configuración: the account's login, e-mail and school, the way to its
    /// devices and to the e-mail change, and linking another school account to this login
    /// (MiCuentaController.unificarCuenta); the linked accounts are listed below.
    /// </summary>
    [Activity(Label = "MiCuentaActivity", Theme = "@style/SchoolNetTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MiCuentaActivity : AppCompatActivity
    {
        /// <summary>
        /// The name sent to Firebase Analytics each time the activity resumes.
        /// </summary>
        private string screenName = "Modulo_Mi_Cuenta";
        private LinearLayout contenedor;
        private TextView usuarioLabel;
        private TextView correoLabel;
        private TextView colegioLabel;
        private LinearLayout linearlayoutDispositivosBtn;
        private LinearLayout linearlayoutCambioCorreoBtn;
        private EditText usuario_unificar;
        private EditText pass_unificar;
        private Button btnUnificar;
        private ListView listViewCuentas;
        /// <summary>
        /// A new dialog is created by each ShowLoading call, and the link handler dismisses
        /// whichever instance was stored last.
        /// </summary>
        private ProgressDialog loadingDialog;

        private LoginController loginController;
        private MiCuentaController micuentaController;
        private AndroidX.AppCompat.Widget.Toolbar mToolbar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme is applied before base.OnCreate and SetContentView so that the inflated
            // views use it.
            SetTema();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.mi_cuenta);
            Utils.setContextCulture(this);

            contenedor = FindViewById<LinearLayout>(Resource.Id.contenedor);
            usuarioLabel = FindViewById<TextView>(Resource.Id.miCuentaUsuario);
            correoLabel = FindViewById<TextView>(Resource.Id.miCuentaCorreo);
            colegioLabel = FindViewById<TextView>(Resource.Id.miCuentaColegio);
            linearlayoutDispositivosBtn = FindViewById<LinearLayout>(Resource.Id.linearlayoutDispositivosBtn);
            linearlayoutCambioCorreoBtn = FindViewById<LinearLayout>(Resource.Id.linearlayoutCambioCorreoBtn);
            usuario_unificar = FindViewById<EditText>(Resource.Id.usuario_unificar);
            pass_unificar = FindViewById<EditText>(Resource.Id.pass_unificar);
            btnUnificar = FindViewById<Button>(Resource.Id.buttonUnificar);
            listViewCuentas = FindViewById<ListView>(Resource.Id.listViewCuentasVinculadas);

            // Toolbar has to run before SetTitleFragment and SetColores, because both of them use
            // mToolbar.
            Toolbar();
            SetTitleFragment(Resources.GetString(Resource.String.miCuenta_titulo));
            SetColores();

            loginController = LoginController.Instance;
            // Each activity gets its own MiCuentaController, while LoginController is the shared
            // Instance whose session and linked accounts setUIElements reads.
            micuentaController = new MiCuentaController();

            linearlayoutDispositivosBtn.Click += delegate
            {
                StartActivity(new Intent(this, typeof(miCuenta_listarDisp)));
            };
            linearlayoutCambioCorreoBtn.Click += delegate
            {
                StartActivity(new Intent(this, typeof(miCuenta_cambioCorreo)));
            };
            // The SN editions reach the password change here; EF ones from Configuración.
            FindViewById<LinearLayout>(Resource.Id.linearlayoutCambioContrasenaBtn).Click += delegate
            {
                // If the login has any Google school, the change screen is not opened and a toast
                // says the change is unavailable.
                if (loginController.getColegiosGoogle().Count > 0)
                    Toast.MakeText(this, Resource.String.mi_cuenta_olvide_cambio_contrasenia_no_disponible, ToastLength.Long).Show();
                else
                    StartActivity(new Intent(this, typeof(miCuenta_cambioContrasena)));
            };
            btnUnificar.Click += async (sender, e) =>
            {
                string login = usuario_unificar.Text;
                string password = pass_unificar.Text;
                // Both fields are required; if either is empty the handler stops here, with no
                // server call and no loading dialog.
                if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.miCuenta_unificar_vacio), ToastLength.Long).Show();
                    return;
                }

                ShowLoading();
                // Holds the name of a Resource.String field, not display text; every branch below
                // sets a name that the toast at the end resolves by reflection.
                string mensaje;
                try
                {
                    JObject respuesta = await micuentaController.unificarCuenta(login, password);
                    mensaje = ProcesarUnificacion(respuesta);
                }
                catch (DataLayerException)
                {
                    // A DataLayerException shows the disconnection message; any other exception is
                    // written to the console and shows the generic server error.
                    mensaje = "mensaje_desconexion";
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("MiCuentaActivity::unificarCuenta: " + ex.Message);
                    mensaje = "msj_error_conectar_server";
                }
                // Both catches fall through to here, so the dialog opened by ShowLoading is closed
                // on every path after the empty-field check.
                loadingDialog.Dismiss();
                // Reads the static int id of the named field on Resource.String. The names come
                // from fixed strings or from ProcesarUnificacion, which checks that a
                // server-supplied name exists as a field before returning it.
                Toast.MakeText(this, (int)typeof(Resource.String).GetField(mensaje).GetValue(null), ToastLength.Long).Show();
            };
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Back from the e-mail change or the devices, the data is read again.
            setUIElements();
            new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);
        }

        private void setUIElements()
        {
            // A null session leaves the three labels unchanged; the linked-accounts list is
            // rebuilt either way.
            Usuario session = loginController.getSession();
            if (session != null)
            {
                usuarioLabel.Text = session.LoginReal;
                correoLabel.Text = session.Email;
                colegioLabel.Text = session.NombreColegio;
            }
            // Each other account is shown as "school - login"; for example, NombreColegio "Norte"
            // with LoginReal "user1" gives "Norte - user1".
            List<string> cuentas = loginController.getOtrasCuentas().Select(u => u.NombreColegio + " - " + u.LoginReal).ToList();
            // A new adapter replaces the old one on every call, so the list is rebuilt from the
            // controller each time.
            listViewCuentas.Adapter = new ArrayAdapter(this, Android.Resource.Layout.SimpleListItem1, cuentas);
        }

        /// <summary>
        /// Stores the accounts the server now links to this login and returns the name of the
        /// string to show. A refusal keeps the session: the server's code only picks the message.
        /// </summary>
        private string ProcesarUnificacion(JObject respuesta)
        {
            // A null reply, or one whose estado is missing or not an object, counts as a server
            // error; the pattern also binds estado for the checks below.
            if (respuesta == null || !(respuesta.GetValue("estado") is JObject estado))
            {
                return "msj_error_conectar_server";
            }
            // codigo is cast to int, and any value other than respuesta_exitosa is a refusal. If
            // codigo is missing, the cast throws, and the click handler's general catch shows the
            // server error.
            if ((int)estado.GetValue("codigo") != ManejadorDeErrores.respuesta_exitosa)
            {
                string msj = ManejadorDeErrores.Instance.ProcesarEstado(estado).Mensaje;
                // The message name from ProcesarEstado is used only when Resource.String has a
                // field of that name; otherwise the generic server error name is returned.
                return !string.IsNullOrEmpty(msj) && typeof(Resource.String).GetField(msj) != null ? msj : "msj_error_conectar_server";
            }

            // On success the reply may carry the otras_cuentas array, which goes to
            // LoginController, or else a single usuario object, which is saved as a linked
            // account. If it has neither, nothing is stored but the success name is still
            // returned.
            JObject contenido = respuesta.GetValue("contenido") as JObject;
            if (contenido?.GetValue("otras_cuentas") is JArray otrasCuentas)
            {
                loginController.actualizarOtrasCuentas(otrasCuentas);
            }
            else if (contenido?.GetValue("usuario") is JObject usuario)
            {
                micuentaController.guardarUsuariosUnificados(new Usuario(usuario, false));
            }
            // The fields are cleared and the list is rebuilt here, so the new account shows at
            // once without waiting for another OnResume.
            usuario_unificar.Text = "";
            pass_unificar.Text = "";
            setUIElements();
            return "miCuenta_unificar_exitoso";
        }

        private void ShowLoading()
        {
            // Picks the dialog style with the same package check that SetTema uses.
            int theme = PackageName == EnumApp.PELREFEN || PackageName == EnumApp.PELREFEN_HUAWEI ?
                Resource.Style.pelrefenDialogTheme : Resource.Style.schoolNetDialogTheme;
            loadingDialog = new ProgressDialog(this, theme);
            loadingDialog.SetMessage(Resources.GetString(Resource.String.login_loading));
            loadingDialog.Indeterminate = true;
            // The dialog cannot be cancelled by the user; only the link handler closes it once the
            // request finishes.
            loadingDialog.SetCancelable(false);
            loadingDialog.Show();
        }

        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarMiCuenta);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_white_24dp);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        public void SetTitleFragment(string title)
        {
            mToolbar.FindViewById<TextView>(Resource.Id.toolbar_title).Text = title;
            // Clearing Title keeps the action bar from drawing the activity label beside the
            // custom toolbar_title text.
            Title = string.Empty;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow only finishes this activity, which returns to whichever screen started
            // it.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        private void SetTema()
        {
            switch (PackageName)
            {
                case EnumApp.PELREFEN:
                case EnumApp.PELREFEN_HUAWEI:
                    SetTheme(Resource.Style.PelreFenTheme);
                    break;
                default:
                    SetTheme(Resource.Style.SchoolNetTheme);
                    break;
            }
        }

        /// <summary>
        /// Needs contenedor, mToolbar and btnUnificar already found, so OnCreate calls it after the
        /// lookups and after Toolbar.
        /// </summary>
        private void SetColores()
        {
            switch (PackageName)
            {
                case EnumApp.PELREFEN:
                case EnumApp.PELREFEN_HUAWEI:
                    contenedor.SetBackgroundColor(Resources.GetColor(Resource.Color.GrisclaroPelreFenFamilia));
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.RosaClaroPelrefen));
                    btnUnificar.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.PelrefenButton));
                    break;
                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.callout_secondary));
                    btnUnificar.SetBackgroundColor(Resources.GetColor(Resource.Color.callout_secondary));
                    // With custom colours on, the school's principal colour replaces the default
                    // on the toolbar and button and also paints the status bar, which requires the
                    // DrawsSystemBarBackgrounds flag.
                    if (LookAndFeelController.showCustoColors())
                    {
                        var principal = Android.Graphics.Color.ParseColor(LookAndFeelUtils.GenerateLookAndFeel(this).PrincipalHexColor);
                        Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                        Window.SetStatusBarColor(principal);
                        mToolbar.SetBackgroundColor(principal);
                        btnUnificar.SetBackgroundColor(principal);
                    }
                    break;
            }
        }
    }
}
