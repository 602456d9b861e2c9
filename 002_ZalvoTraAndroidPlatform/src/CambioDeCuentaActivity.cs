/*
 * Switches the signed-in account with no user input. OnCreate reads the login passed in the intent
 * and finds its stored session, then hands the work to a pool thread. BackgroundProcess swaps the
 * account, deletes the stored API tokens and resets session variables. It then returns to the UI
 * thread to open ContainerActivity with the CHANGE_ACCOUNT flag and close itself. If the login is
 * missing or empty, or has no session, nothing runs and this screen just stays open.
 */
using Android.App;
using Android.OS;
using Android.Content;
using ZalvoTra.AL;

namespace ZalvoTra.AndroidPlatform
{
    [Android.App.ActivityAttribute(Theme = "@style/Theme.NoActionBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CambioDeCuentaActivity : Android.App.Activity
    {
        /// <summary>
        /// Intent extra key that tells ContainerActivity it is opening after an account change; it
        /// is always sent with true.
        /// </summary>
        public static string CHANGE_ACCOUNT = "CHANGE_ACCOUNT";
        private Usuario cuenta;
        private ZalvoTra.AL.VariablesSesionController variablesSesionController;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.layout_cambio_de_cuenta);
            Utils.setContextCulture(this);

            // A missing extra becomes "", so the single empty check below covers both a missing
            // and an empty login.
            string login = this.Intent.GetStringExtra("login") ?? "";
            if (login.CompareTo("") != 0)
            {
                cuenta = LoginController.Instance.getSessionByLogin(login);
                if (cuenta != null)
                {
                    // The account switch and token deletion run off the UI thread; only the final
                    // navigation is posted back with RunOnUiThread.
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(o =>
                    {
                        BackgroundProcess();
                    }), null);
                }
            }
        }

        private void BackgroundProcess()
        {
            System.Console.WriteLine("BackgroundProcess1");
            if (cuenta != null)
            {
                System.Console.WriteLine("BackgroundProcess 2");
                LoginController.Instance.cambiarCuenta(cuenta);
                System.Console.WriteLine("BackgroundProcess 3");
                
            }
            System.Console.WriteLine("BackgroundProcess 4");
            ZalvoTra.DAL.TokenFenbetorAPIDAO tcapiDAO = new ZalvoTra.DAL.TokenFenbetorAPIDAO();
            tcapiDAO.deleteAll();

            variablesSesionController = new VariablesSesionController();
            variablesSesionController.PutInt(variablesSesionController.CAMBIO_CUENTA, (int)VariablesSesionController.CAMBIO_CUENTA_TYPE.DESDE_SIDEBAR);
            // HorarioDetalle treats an ID_ALUMNO of -1 as no pupil selected, so the new account
            // starts with no pupil chosen.
            variablesSesionController.PutInt(variablesSesionController.ID_ALUMNO, -1);
            variablesSesionController.PutInt(variablesSesionController.COMUNICACION_ID_PERSONA, -1);
            RunOnUiThread(() =>
            {
                var intent = new Android.Content.Intent(this, typeof(ContainerActivity));
                intent.PutExtra(CHANGE_ACCOUNT, true);
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.back_to_right, Resource.Animation.go_to_left);
                Finish();
            });
        }
    }
}
