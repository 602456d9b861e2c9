/*
 * Signs the user in with user name and password or with a Google account, sends password recovery
 * requests and changes the UI language. Each request calls UpdateUI(true) to disable the buttons
 * and show a modal progress dialog. It then runs the LoginController call on a pool thread and
 * returns to the UI thread to close the dialog and report the outcome. Sign-in calls go through
 * Ejecutar, which turns nulls and exceptions into an Accion holding a message name. TerminarLogin
 * then opens ContainerActivity when the attempt is accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Gms.Auth.Api.SignIn;
using AndroidX.AppCompat.App;
using Autofac;
using ZalvoTra.AL;
using VariablesGlobalesController = ZalvoTra.ControllerRealm.VariablesGlobalesController;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Inicio de sesión con usuario y contraseña o con Google, recuperación de contraseña y
    /// elección de idioma. Una sesión aceptada abre ContainerActivity.
    /// </summary>
    [Activity(Theme = "@style/SchoolNetTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Login : AppCompatActivity
    {
        private EditText editTextUsuario;
        private EditText editTextContrasena;
        private Button buttonIngresar;
        private Button buttonGoogle;
        private TextView textViewOlvidoContrasena;
        private TextView idiomasLabel;
        private ImageView iv_config_flag;
        private ProgressDialog loadingDialog;

        private LoginController loginController;
        private VariablesGlobalesController vg;
        /// <summary>
        /// Decides the dialog theme and the language list, and is passed to both sign-in calls.
        /// </summary>
        private bool isEFFM;

        string screenName = "Modulo_Login";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The stored culture is applied first so every string resolved from here on uses it.
            Utils.setContextCulture(this);
            // The theme has to be set before base.OnCreate and SetContentView to take effect.
            SetTema();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.login);

            loginController = LoginController.Instance;
            vg = new VariablesGlobalesController();
            isEFFM = PackageName == EnumApp.PELREFEN || PackageName == EnumApp.PELREFEN_HUAWEI;

            editTextUsuario = FindViewById<EditText>(Resource.Id.editTextUsuario);
            editTextContrasena = FindViewById<EditText>(Resource.Id.editTextContrasena);
            buttonIngresar = FindViewById<Button>(Resource.Id.buttonIngresar);
            buttonGoogle = FindViewById<Button>(Resource.Id.buttonGoogle);
            textViewOlvidoContrasena = FindViewById<TextView>(Resource.Id.textViewOlvidoContrasena);
            idiomasLabel = FindViewById<TextView>(Resource.Id.idiomasLabel);
            iv_config_flag = FindViewById<ImageView>(Resource.Id.iv_config_flag);

            // After a logout ContainerActivity passes the user name so it does not have to be typed again.
            editTextUsuario.Text = Intent.GetStringExtra("nombre_usuario") ?? "";

            string selectedLanguage = Utils.getSelectedCulture(vg);
            iv_config_flag.SetImageDrawable(Utils.GetCountryFlag(selectedLanguage));
            idiomasLabel.Text = selectedLanguage;

            buttonIngresar.Click += delegate { Ingresar(); };
            // The Google button calls HandleSignInResult directly with a new GoogleSignInResult,
            // and its IsSuccess decides the path.
            buttonGoogle.Click += delegate { HandleSignInResult(new GoogleSignInResult()); };
            textViewOlvidoContrasena.Click += delegate { OlvidoContrasena(); };
            idiomasLabel.Click += IdiomasLabel_Click;
        }

        protected override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);
        }

        private void Ingresar()
        {
            // The user name is trimmed and the password is used as typed.
            string usuario = editTextUsuario.Text.Trim();
            string contrasena = editTextContrasena.Text;

            if (string.IsNullOrEmpty(usuario) || string.IsNullOrEmpty(contrasena))
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.validacionCampoRequerido), ToastLength.Long).Show();
                return;
            }

            UpdateUI(true);
            ThreadPool.QueueUserWorkItem(o =>
            {
                // The inputs are read before queueing, so the pool thread never touches the
                // EditTexts. The login token is built from the user name and password.
                ManejadorDeErrores.Accion accion = Ejecutar(() => loginController.openSession(usuario, contrasena, Utils.getLoginToken(usuario, contrasena), Utils.GetCultureCode(), AppContainer.Container.Resolve<IUtils>().GetDeviceToken(), isEFFM));
                // A normal sign-in is accepted when Procesar is true.
                RunOnUiThread(() => TerminarLogin(accion, accion.Procesar));
            });
        }

        /// <summary>
        /// The stand-in's sign-in result carries the device's Google account; with it the session
        /// opens through the controller as the sign-in callback would hand it over.
        /// </summary>
        public void HandleSignInResult(GoogleSignInResult result)
        {
            if (!result.IsSuccess)
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.msj_login_google_fail), ToastLength.Long).Show();
                UpdateUI(false);
                return;
            }

            string correo = result.SignInAccount.Email;
            UpdateUI(true);
            ThreadPool.QueueUserWorkItem(o =>
            {
                ManejadorDeErrores.Accion accion = Ejecutar(() => loginController.openSessionGoogle(correo, Utils.getGoogleToken(correo), Utils.GetCultureCode(), AppContainer.Container.Resolve<IUtils>().GetDeviceToken(), isEFFM));
                // A Google sign-in needs both Procesar and the login_google_ok action to be
                // accepted.
                RunOnUiThread(() => TerminarLogin(accion, accion.Procesar && accion.IdAccion == ManejadorDeErrores.login_google_ok));
            });
        }

        /// <summary>
        /// Never returns null. A null result or an unexpected exception becomes action 1 with the
        /// server-connection message. A DataLayerException becomes a disconnection message.
        /// </summary>
        private ManejadorDeErrores.Accion Ejecutar(Func<ManejadorDeErrores.Accion> login)
        {
            try
            {
                return login() ?? new ManejadorDeErrores.Accion(1, false, "msj_error_conectar_server");
            }
            catch (DataLayerException)
            {
                return new ManejadorDeErrores.Accion(ManejadorDeErrores.accion_mostrar_mensaje, false, "mensaje_desconexion");
            }
            catch (Exception e)
            {
                Console.WriteLine("Login::Ejecutar:: error: " + e);
                return new ManejadorDeErrores.Accion(1, false, "msj_error_conectar_server");
            }
        }

        private void TerminarLogin(ManejadorDeErrores.Accion accion, bool abrir)
        {
            // The dialog is closed before any toast or navigation.
            UpdateUI(false);
            // The Google "ok" message is not shown; any other message (e.g. an obsolete version) is.
            if (!string.IsNullOrEmpty(accion.Mensaje) && !(abrir && accion.IdAccion == ManejadorDeErrores.login_google_ok))
            {
                Toast.MakeText(this, Mensaje(accion.Mensaje), ToastLength.Long).Show();
            }
            if (abrir)
            {
                StartActivity(new Intent(this, typeof(ContainerActivity)));
                // Finishing removes Login from the back stack, so Back from ContainerActivity does
                // not return here.
                Finish();
            }
        }

        private void OlvidoContrasena()
        {
            // The user field is read as the recovery e-mail.
            string correo = editTextUsuario.Text.Trim();
            if (string.IsNullOrEmpty(correo))
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.validacionCampoRequerido), ToastLength.Long).Show();
                return;
            }

            // The token takes the part before the '@' as user and the part after it as domain.
            int arroba = correo.IndexOf('@');
            string usuario = arroba < 0 ? correo : correo.Substring(0, arroba);
            string dominio = arroba < 0 ? "" : correo.Substring(arroba + 1);

            UpdateUI(true);
            ThreadPool.QueueUserWorkItem(o =>
            {
                ManejadorDeErrores.Accion accion = loginController.olvidoButtonAction(correo, Utils.GetCultureCode(), Utils.getRecuperaContrasenaToken(usuario, dominio));
                RunOnUiThread(() =>
                {
                    UpdateUI(false);
                    // A null action means the server could not be reached. An empty message means
                    // the request was sent. Any other message is resolved through Mensaje.
                    string mensaje = accion == null ? Resources.GetString(Resource.String.msj_error_conectar_server)
                        : string.IsNullOrEmpty(accion.Mensaje) ? Resources.GetString(Resource.String.login_olvido_enviado) : Mensaje(accion.Mensaje);
                    Toast.MakeText(this, mensaje, ToastLength.Long).Show();
                });
            });
        }

        /// <summary>
        /// Mensaje is a string-resource name, or already the text to show.
        /// </summary>
        private string Mensaje(string mensaje)
        {
            // Example: "mensaje_desconexion" matches a Resource.String field and is translated.
            // Text that matches no field is returned unchanged.
            var campo = typeof(Resource.String).GetField(mensaje);
            return campo == null ? mensaje : Resources.GetString((int)campo.GetValue(null));
        }

        /// <summary>
        /// true while a request runs: the loading dialog is shown and the buttons are disabled.
        /// SignOutResultCallback calls it with false.
        /// </summary>
        public void UpdateUI(bool cargando)
        {
            buttonIngresar.Enabled = !cargando;
            buttonGoogle.Enabled = !cargando;
            textViewOlvidoContrasena.Enabled = !cargando;

            if (cargando)
            {
                // Each true call creates and shows a new dialog. A false call dismisses it and
                // clears the field.
                int theme = isEFFM ? Resource.Style.pelrefenDialogTheme : Resource.Style.schoolNetDialogTheme;
                loadingDialog = new ProgressDialog(this, theme);
                loadingDialog.SetMessage(Resources.GetString(Resource.String.login_loading));
                loadingDialog.Indeterminate = true;
                loadingDialog.SetCancelable(false);
                loadingDialog.Show();
            }
            else if (loadingDialog != null)
            {
                loadingDialog.Dismiss();
                loadingDialog = null;
            }
        }

        private void IdiomasLabel_Click(object sender, EventArgs e)
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this, isEFFM ? Resource.Style.pelrefenDialogTheme : Resource.Style.schoolNetDialogTheme);
            builder.SetCancelable(true);

            // The list of languages offered depends on isEFFM.
            List<string> idiomas = Resources.GetStringArray(isEFFM ? Resource.Array.Idiomas_Fenbetor : Resource.Array.Idiomas).ToList();

            // Which is the tapped row, and it indexes the same list the adapter shows.
            builder.SetAdapter(new IdiomasAdapter(this, idiomas), (s, o) => seleccionIdioma(idiomas[o.Which]));
            builder.Show();
        }

        /// <summary>
        /// As in Configuración: the language is stored and the screen starts again in it, keeping
        /// the user name typed so far.
        /// </summary>
        private void seleccionIdioma(string item)
        {
            if (item != null)
            {
                Utils.SetPersistentLanguage(vg, item);

                Intent intent = new Intent(this, typeof(Login));
                intent.PutExtra("nombre_usuario", editTextUsuario.Text);
                // The activity finishes and starts again so its strings load in the new language.
                // The new Login reads the user name from the extra in OnCreate.
                Finish();
                StartActivity(intent);
            }
        }

        /// <summary>
        /// Two package names get their own theme and every other package gets the default one.
        /// </summary>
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
    }
}
