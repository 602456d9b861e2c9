/*
 * Lets the signed-in user change the email on their account. OnCreate puts the current session
 * email into pass_actual and wires up the send button. On a click, validarDatos checks the entries
 * in pass_nueva and validar_pass and a progress dialog is shown; if the check passes,
 * loginController.cambiarCorreo is called with the new address. If the server accepts the change,
 * the session is closed on a thread-pool thread, and _afterCloseSession then returns to the UI
 * thread to report success and restart the app at SplashActivity.
 */
using System;
using Android.OS;
using Android.Graphics;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using ZalvoTra;
using ZalvoTra.AL;
using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.App;
using Android.Content.PM;

namespace ZalvoTra.AndroidPlatform
{
    [Activity(Label = "miCuenta_cambioCorreo", Theme = "@style/SchoolNetTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class miCuenta_cambioCorreo : AppCompatActivity
    {
        private LinearLayout layoutdatos;
        private EditText pass_actual;
        private EditText pass_nueva;
        private EditText validar_pass;
        private LinearLayout contenedor;
        private Button btnEnviar;

        private LoginController loginController;

        /// <summary>
        /// Result codes that validarDatos returns and the click handler tests; only
        /// VALIDACION_CORRECTA lets the change go to the server.
        /// </summary>
        private const int VALIDACION_CORRECTA = 0;
        private const int VALIDACION_CAMPOS_VACIOS = 1;
        private const int VALIDACION_PASS_DISTINTAS = 2;
        /// <summary>
        /// A new dialog is created on every click. It is dismissed on each early exit of the
        /// handler or, after a successful change, by _afterCloseSession.
        /// </summary>
        private ProgressDialog loadingDialog;

        private bool loading;
        /// <summary>
        /// Holds the callback handed to closeSession; it is assigned just before the session is
        /// closed.
        /// </summary>
        private Action<string> afterCloseSession;

        private AndroidX.AppCompat.Widget.Toolbar mToolbar;


        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // The theme depends on the package name. It must be set before base.OnCreate and
            // SetContentView, or the layout inflates with the theme from the attribute.
            SetTema();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.MiCuenta_CambioCorreo);
            Utils.setContextCulture(this);

            // SetTitleFragment looks up the toolbar by itself, so it can run before Toolbar()
            // assigns mToolbar.
            SetTitleFragment(Resources.GetString(Resource.String.miCuenta_cambio_correo));
            contenedor = FindViewById<LinearLayout>(Resource.Id.ContenidoContacto);
            layoutdatos = FindViewById<LinearLayout>(Resource.Id.linearLayoutdatos);
            pass_actual = FindViewById<EditText>(Resource.Id.pass_actual);
            pass_nueva = FindViewById<EditText>(Resource.Id.pass_nueva);
            validar_pass = FindViewById<EditText>(Resource.Id.validar_pass);
            btnEnviar = FindViewById<Button>(Resource.Id.buttonClave);

            Toolbar();

            // SetColores writes to mToolbar, so it must come after Toolbar(); called earlier, it
            // would find the toolbar still null.
            SetColores();

            loginController = LoginController.Instance;
            // The session is read once here, and its Email fills the first field as the current
            // address.
            Usuario session = loginController.getSession();

            pass_actual.Text = session.Email;

            btnEnviar.Click += async (sender, e) =>
            {
                string nuevaPass = pass_nueva.Text;
                string nuevaPass2 = validar_pass.Text;

                int validPass = validarDatos(nuevaPass, nuevaPass2);

                // Clicks arrive on the UI thread, where RunOnUiThread runs the action at once, so
                // loadingDialog exists before any branch below dismisses it.
                this.RunOnUiThread(() =>
                {
                    // Both PelreFen package names get the PelreFen dialog theme, and every other
                    // package gets the SchoolNet one.
                    int theme = PackageName == EnumApp.PELREFEN || PackageName == EnumApp.PELREFEN_HUAWEI ?
                        Resource.Style.pelrefenDialogTheme : Resource.Style.schoolNetDialogTheme;

                    loadingDialog = new Android.App.ProgressDialog(this, theme);
                    loadingDialog.SetMessage(Resources.GetString(Resource.String.login_loading));
                    loadingDialog.Indeterminate = true;
                    loadingDialog.SetCancelable(false);
                    loadingDialog.Create();
                    loadingDialog.Show();
                });

                // When validation fails, a toast is shown and the dialog just opened is closed;
                // the fields keep what was typed.
                if (validPass == VALIDACION_CAMPOS_VACIOS)
                {
                    Android.Widget.Toast.MakeText(this, Resources.GetString(Resource.String.miCuenta_cambio_correo_vacio), Android.Widget.ToastLength.Long).Show();
                    loadingDialog.Dismiss();
                }
                else
                 if (validPass == VALIDACION_PASS_DISTINTAS)
                {
                    Android.Widget.Toast.MakeText(this, Resources.GetString(Resource.String.miCuenta_cambio_correo_distintas), Android.Widget.ToastLength.Long).Show();
                    loadingDialog.Dismiss();
                }
                else
                {
                    // The confirmed copy is sent; validarDatos has already found it equal to
                    // nuevaPass.
                    ManejadorDeErrores.Accion accion = loginController.cambiarCorreo(nuevaPass2);

                    // A change the server did not take keeps the session open.
                    if (!accion.Procesar)
                    {
                        Android.Widget.Toast.MakeText(this, Resources.GetString(Resource.String.msj_error_conectar_server), Android.Widget.ToastLength.Long).Show();
                        loadingDialog.Dismiss();
                        return;
                    }

                    // The callback is stored in a field so that the pool thread can call back into
                    // this activity.
                    afterCloseSession = _afterCloseSession;

                    // closeSession runs off the UI thread, and the dialog stays open until its
                    // callback dismisses it.
                    System.Threading.ThreadPool.QueueUserWorkItem(o => loginController.closeSession(afterCloseSession));
                }


            };


        }

        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarAccesos);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_white_24dp);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }
        /// <summary>
        /// Writes the title into the TextView inside the toolbar and blanks the activity title, so
        /// the action bar shows no second title.
        /// </summary>
        public void SetTitleFragment(string title)
        {
            var tView = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarAccesos).FindViewById<TextView>(Resource.Id.toolbar_title);
            tView.Text = title;
            Title = string.Empty;
        }

        string screenName = "Modulo_Mi_Cuenta_Cambio_de_Correo";
        /// <summary>
        /// Reports the screen name to analytics on every resume, not only on first creation.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            UtilesFirebase UF = new UtilesFirebase();
            UF.trackFirebaseAnalytics(this, this, screenName);
        }

        public int validarDatos(string newEmail, string newEmail2)
        {
            if (String.IsNullOrEmpty(newEmail) || String.IsNullOrEmpty(newEmail2))
            {
                return VALIDACION_CAMPOS_VACIOS;
            }

            int validar = newEmail.CompareTo(newEmail2);

            if (validar != 0)
            {
                return VALIDACION_PASS_DISTINTAS;
            }

            return VALIDACION_CORRECTA;
        }

        /// <summary>
        /// The toolbar's up arrow only finishes this activity, which returns to whatever started
        /// it.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);

        }

        /// <summary>
        /// This runs through closeSession on a pool thread, so all UI work is sent back with
        /// RunOnUiThread.
        /// </summary>
        private void _afterCloseSession(String a)
        {
            Android.Util.Log.Debug("login", "Entra a _afterCloseSession");
            RunOnUiThread(() =>
            {
                loading = false;
                loadingDialog.Dismiss();

                Android.Widget.Toast.MakeText(this, Resources.GetString(Resource.String.miCuenta_cambio_correo_exitoso), Android.Widget.ToastLength.Long).Show();

                // SplashActivity is started first. FinishAffinity then finishes this activity and
                // the ones under it in the task, so the app restarts from its entry screen.
                Intent intent = new Intent(this, typeof(SplashActivity));
                StartActivity(intent);
                FinishAffinity();
            });
        }

        /// <summary>
        /// Both PelreFen packages share PelreFenTheme; any other name, unknown ones included, gets
        /// SchoolNetTheme.
        /// </summary>
        private void SetTema()
        {
            switch (PackageName)
            {
                case EnumApp.SCHOOLNET:
                    SetTheme(Resource.Style.SchoolNetTheme);
                    break;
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
        /// Sets the build's colours on the toolbar, button, field hints and container. In the
        /// SchoolNet and default cases, custom colours are applied after the fixed ones and so
        /// replace them. The default case leaves the hint colours as they are.
        /// </summary>
        private void SetColores()
        {
            switch (PackageName)
            {
                case EnumApp.SCHOOLNET:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.callout_secondary));

                    btnEnviar.SetBackgroundColor(Resources.GetColor(Resource.Color.callout_secondary));
                    pass_actual.SetHintTextColor(Resources.GetColor(Resource.Color.SNGris));
                    pass_nueva.SetHintTextColor(Resources.GetColor(Resource.Color.SNGris));
                    validar_pass.SetHintTextColor(Resources.GetColor(Resource.Color.SNGris));
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
                case EnumApp.PELREFEN:
                case EnumApp.PELREFEN_HUAWEI:
                    contenedor.SetBackgroundColor(Resources.GetColor(Resource.Color.GrisclaroPelreFenFamilia));
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.RosaClaroPelrefen));

                    // The PelreFen builds use a drawable for the button instead of a flat colour.
                    btnEnviar.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.PelrefenButton));
                    pass_actual.SetHintTextColor(Resources.GetColor(Resource.Color.SNGris));
                    pass_nueva.SetHintTextColor(Resources.GetColor(Resource.Color.SNGris));
                    validar_pass.SetHintTextColor(Resources.GetColor(Resource.Color.SNGris));

                    break;
                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.callout_secondary));
                    btnEnviar.SetBackgroundColor(Resources.GetColor(Resource.Color.callout_secondary));
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    break;
            }
        }

        /// <summary>
        /// Reads the colours from LookAndFeelUtils as hex strings; Color.ParseColor throws if a
        /// string is not a valid colour.
        /// </summary>
        private void SetCustomColors()
        {
            var look = LookAndFeelUtils.GenerateLookAndFeel(this);
            var principal = Android.Graphics.Color.ParseColor(look.PrincipalHexColor);
            var selected = Android.Graphics.Color.ParseColor(look.SelectedHexColor);
            var dark = Android.Graphics.Color.ParseColor(look.DarkHexColor);

            Android.Views.Window window = this.Window;
            // SetStatusBarColor only takes effect while the window draws its own system bar
            // backgrounds, so this flag is set first.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(principal);

            contenedor.SetBackgroundColor(Resources.GetColor(Resource.Color.GrisclaroPelreFenFamilia));
            mToolbar.SetBackgroundColor(principal);
            btnEnviar.SetBackgroundColor(principal);
        }
    }
}
