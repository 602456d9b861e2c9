/*
 * Lets the signed-in user change their password. OnCreate applies the package's theme, finds the
 * fields, sets up the toolbar (which SetTitleFragment and SetColores then rely on) and wires the
 * send button. A tap first validates the three fields locally, then shows a non-cancelable
 * progress dialog. It calls one of two LoginController methods depending on the package name,
 * dismisses the dialog and picks a toast from the returned code. On success the stored user data
 * is updated with the new password and the activity closes. loadingDialog is created by
 * ShowLoading and dismissed by the click handler on every path after the await.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using ZalvoTra.AL;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Password change from Configuración, laid out as miCuenta_cambioCorreo: current password, new
    /// password and its repetition. The EF editions use their own endpoint.
    /// </summary>
    [Activity(Label = "miCuenta_cambioContrasena", Theme = "@style/SchoolNetTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class miCuenta_cambioContrasena : AppCompatActivity
    {
        private LinearLayout contenedor;
        private EditText pass_actual;
        private EditText pass_nueva;
        private EditText validar_pass;
        private Button btnEnviar;
        private ProgressDialog loadingDialog;

        /// <summary>
        /// Singleton. The session is read from it at tap time, not here.
        /// </summary>
        private LoginController loginController;

        /// <summary>
        /// Return codes of validarDatos, checked in this order: empty fields first, then mismatch.
        /// </summary>
        private const int VALIDACION_CORRECTA = 0;
        private const int VALIDACION_CAMPOS_VACIOS = 1;
        private const int VALIDACION_PASS_DISTINTAS = 2;

        private AndroidX.AppCompat.Widget.Toolbar mToolbar;
        /// <summary>
        /// Sent to Firebase analytics every time the screen resumes.
        /// </summary>
        string screenName = "Modulo_Mi_Cuenta_Cambio_de_Contrasena";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Applied before base.OnCreate and SetContentView so the inflated views take the
            // package's theme.
            SetTema();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.miCuenta_cambioContrasena);
            Utils.setContextCulture(this);

            contenedor = FindViewById<LinearLayout>(Resource.Id.ContenidoContacto);
            pass_actual = FindViewById<EditText>(Resource.Id.pass_actual);
            pass_nueva = FindViewById<EditText>(Resource.Id.pass_nueva);
            validar_pass = FindViewById<EditText>(Resource.Id.validar_pass);
            btnEnviar = FindViewById<Button>(Resource.Id.buttonClave);

            // Must run before SetTitleFragment and SetColores, since both use mToolbar.
            Toolbar();
            SetTitleFragment(Resources.GetString(Resource.String.miCuenta_cambio_contrasena));
            SetColores();

            loginController = LoginController.Instance;

            btnEnviar.Click += async (sender, e) =>
            {
                string actual = pass_actual.Text;
                string nueva = pass_nueva.Text;

                // For example, ("abc", "x", "y") returns 2: the mismatch toast shows and no
                // request is made.
                int valid = validarDatos(actual, nueva, validar_pass.Text);
                if (valid == VALIDACION_CAMPOS_VACIOS)
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.miCuenta_cambio_contrasena_vacio), ToastLength.Long).Show();
                    return;
                }
                if (valid == VALIDACION_PASS_DISTINTAS)
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.miCuenta_cambio_contrasena_distintas), ToastLength.Long).Show();
                    return;
                }

                ShowLoading();
                // The PELREFEN path does not use session.LoginReal, but the success branch reads
                // session.Login on every path.
                Usuario session = loginController.getSession();
                int codigo;
                try
                {
                    // PELREFEN packages call cambiarContrasenaCALREVO with the two passwords only.
                    // Every other package also passes session.LoginReal.
                    codigo = PackageName == EnumApp.PELREFEN || PackageName == EnumApp.PELREFEN_HUAWEI
                        ? await loginController.cambiarContrasenaCALREVO(actual, nueva)
                        : await loginController.cambiarContrasena(session.LoginReal, actual, nueva);
                }
                catch (DataLayerException)
                {
                    // A data-layer failure returns here with the connection message, skipping the
                    // code check below.
                    loadingDialog.Dismiss();
                    Toast.MakeText(this, Resources.GetString(Resource.String.mensaje_desconexion), ToastLength.Long).Show();
                    return;
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("miCuenta_cambioContrasena: " + ex.Message);
                    // Any other exception is logged and codigo becomes -1, so the dialog is still
                    // dismissed and the code check below picks the message.
                    codigo = -1;
                }
                loadingDialog.Dismiss();

                if (codigo == ManejadorDeErrores.respuesta_exitosa)
                {
                    // Passes session.Login, not the LoginReal used for the request, along with the
                    // old and new passwords.
                    loginController.updateDatoUsuario(session.Login, actual, nueva);
                    Toast.MakeText(this, Resources.GetString(Resource.String.miCuenta_cambio_contrasena_exitoso), ToastLength.Long).Show();
                    Finish();
                }
                else if (codigo == ManejadorDeErrores.error_login)
                {
                    // The server code error_login is shown with the incorrect-password message.
                    // Every other non-success code gets the generic server error.
                    Toast.MakeText(this, Resources.GetString(Resource.String.miCuenta_cambio_contrasena_incorrecta), ToastLength.Long).Show();
                }
                else
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.msj_error_conectar_server), ToastLength.Long).Show();
                }
            };
        }

        /// <summary>
        /// 1 when a field is empty, 2 when the new password and its repetition differ, else 0.
        /// </summary>
        public int validarDatos(string actual, string nueva, string nueva2)
        {
            // IsNullOrEmpty treats a field holding only spaces as filled. If both new fields are
            // empty, the result is 1, not 2.
            if (String.IsNullOrEmpty(actual) || String.IsNullOrEmpty(nueva) || String.IsNullOrEmpty(nueva2))
            {
                return VALIDACION_CAMPOS_VACIOS;
            }
            // Ordinal comparison, so "Abc" and "abc" count as different and give 2.
            if (!string.Equals(nueva, nueva2, StringComparison.Ordinal))
            {
                return VALIDACION_PASS_DISTINTAS;
            }
            return VALIDACION_CORRECTA;
        }

        private void ShowLoading()
        {
            // Chooses the dialog theme from the package name, matching SetTema.
            int theme = PackageName == EnumApp.PELREFEN || PackageName == EnumApp.PELREFEN_HUAWEI ?
                Resource.Style.pelrefenDialogTheme : Resource.Style.schoolNetDialogTheme;
            loadingDialog = new ProgressDialog(this, theme);
            loadingDialog.SetMessage(Resources.GetString(Resource.String.login_loading));
            loadingDialog.Indeterminate = true;
            // Not cancelable, so the user cannot dismiss it while the request is pending. The
            // click handler is the only place that closes it.
            loadingDialog.SetCancelable(false);
            loadingDialog.Show();
        }

        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarAccesos);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_white_24dp);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        public void SetTitleFragment(string title)
        {
            mToolbar.FindViewById<TextView>(Resource.Id.toolbar_title).Text = title;
            // Clears the activity title so only the custom toolbar_title TextView shows text in
            // the toolbar.
            Title = string.Empty;
        }

        protected override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is the up arrow enabled in Toolbar(). It closes the screen without saving
            // anything.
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

        private void SetColores()
        {
            switch (PackageName)
            {
                case EnumApp.PELREFEN:
                case EnumApp.PELREFEN_HUAWEI:
                    // Only the PELREFEN branch recolours the container and gives the button a
                    // drawable. The default branch leaves the container as the layout set it.
                    contenedor.SetBackgroundColor(Resources.GetColor(Resource.Color.GrisclaroPelreFenFamilia));
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.RosaClaroPelrefen));
                    btnEnviar.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.PelrefenButton));
                    break;
                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.callout_secondary));
                    btnEnviar.SetBackgroundColor(Resources.GetColor(Resource.Color.callout_secondary));
                    // When custom colours are on, the principal colour overrides the toolbar and
                    // button colours set just above. The DrawsSystemBarBackgrounds flag is needed
                    // for SetStatusBarColor to take effect.
                    if (LookAndFeelController.showCustoColors())
                    {
                        var principal = Android.Graphics.Color.ParseColor(LookAndFeelUtils.GenerateLookAndFeel(this).PrincipalHexColor);
                        Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                        Window.SetStatusBarColor(principal);
                        mToolbar.SetBackgroundColor(principal);
                        btnEnviar.SetBackgroundColor(principal);
                    }
                    break;
            }
        }
    }
}
