/*
 * Decides, on each call to procesaValoracion, whether to show a dialog asking the user to rate the
 * Android app, and opens the app's store page if they accept. The constructor increments a
 * persisted access counter. procesaValoracion combines that counter with the server's answer from
 * obtienePermisoValoracion2 and the stored start timestamp to pick one of three triggers. Any
 * trigger shows the dialog through muestraValoracion and saves new state through
 * VariablesGlobalesController. That state is the counter, the already-requested flag, the server
 * timestamp and the server version.
 */
using System;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using Newtonsoft.Json.Linq;
using ZalvoTra.ControllerRealm;
using VariablesGlobalesController = ZalvoTra.ControllerRealm.VariablesGlobalesController;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Each construction counts as one access toward the campaign threshold, so instantiate once
    /// per access being counted.
    /// </summary>
    public class ValoracionApp
    {
        VariablesGlobalesController vg;

        /// <summary>
        /// Platform tag passed to every Put call and to the server permission request.
        /// </summary>
        string sistoperativo = "Android";

        /// <summary>
        /// Reads CONTADOR_VALORACION (0 when absent), adds one and stores it back. For example, a
        /// stored 15 becomes 16, enough for the campaign check's greater-than-15 test.
        /// </summary>
        public ValoracionApp()
        {
            vg = new VariablesGlobalesController();
            Console.WriteLine("ValoracionApp::constructor: se agrega CONTADOR_VALORACION " );
            int contadorVal = vg.GetInt(vg.CONTADOR_VALORACION, 0);
            contadorVal++;
            vg.PutInt(vg.CONTADOR_VALORACION, contadorVal, sistoperativo);
        }

        /// <summary>
        /// Any exception in this method, including a null response or a missing "dts" field, is
        /// logged by the outer catch, so no prompt is shown and nothing is stored.
        /// </summary>
        public void procesaValoracion(ZalvoTra.AL.MenuController menuDataLayer, Android.Content.Context context, 
                                      AndroidX.AppCompat.App.AppCompatActivity activity)
        {
            string mostrarValoracion;
            string versionValoracion = "";
            string versionApp = "";
            Utils utils = new Utils();

            try
            {
                int nroAccesosVal = vg.GetInt(vg.CONTADOR_VALORACION, 0);
                Console.WriteLine("ValoracionApp::procesaValoracion: Nro e accesos (nroAccesosVal): " + nroAccesosVal.ToString());
                // Installed version name, compared as an exact string with the server's
                // version_app.
                string appversion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
                Console.WriteLine("ValoracionApp::procesaValoracion: appversion: " + appversion);

                Console.WriteLine("ValoracionApp::procesaValoracion: Obtiene permisos valoración");
                //Obtiene si corresponde mostrar valoración
                JObject response = (JObject)menuDataLayer.obtienePermisoValoracion2(appversion, sistoperativo);
                Console.WriteLine("ValoracionApp::procesaValoracion: accion1: " + response?.ToString());

                // Measures the time between the server's current "dts" and the stored start
                // timestamp. Its Days value drives the 14 and 120 day checks.
                TimeSpan initValoracionRelativa = utils.getTiempoEntreDTS(response.GetValue("dts").ToString(), vg.GetString(vg.DTS_INIT_VALORACION, ""));
                Console.WriteLine("ValoracionApp::procesaValoracion: timeSpanValoracion: " + initValoracionRelativa.ToString());
                Console.WriteLine("ValoracionApp::procesaValoracion: timeSpanValoracion.Days: " + initValoracionRelativa.Days.ToString());

                // A malformed "datos" object falls back to allowing the prompt. versionApp and
                // versionValoracion may then stay at their empty defaults.
                try
                {
                    JObject datos = (JObject)response.GetValue("datos");
                    mostrarValoracion = datos.GetValue("desp_valoracion").ToString();
                    versionApp = datos.GetValue("version_app").ToString();
                    versionValoracion = vg.GetString(vg.VERSION_VALORACION, "");
                }
                catch (Exception e)
                {
                    Console.WriteLine("ValoracionApp::procesaValoracion: Error en lectura valoracion: e: " + e.Message);
                    Console.WriteLine("ValoracionApp::procesaValoracion: Se asume que por defecto pueda valorar, se setea a True");
                    mostrarValoracion = "True";
                }

                Console.WriteLine("ValoracionApp::procesaValoracion: bool_valorar: " + mostrarValoracion);
                Console.WriteLine("ValoracionApp::procesaValoracion: version_app: " + versionApp);
                Console.WriteLine("ValoracionApp::procesaValoracion: versionValoracion: " + versionValoracion);

                // Campaign trigger: server allows it, installed version equals version_app, more
                // than 15 counted accesses, and no earlier request recorded.
                bool checkCampanaValoracion = (mostrarValoracion == "True" && appversion == versionApp && nroAccesosVal > 15) && (vg.GetInt(vg.RESQUEST_VALORACION, 0) == 0);
                // Example: allowed, with 20 days since the stored start, gives true.
                bool checkValoracion2Semanas = (mostrarValoracion == "True") && (initValoracionRelativa.Days > 14);
                // Evaluated here but only consulted inside the 14-day branch, so it never fires
                // when the server disallows rating or 14 days have not passed.
                bool checkValoracion4Meses = (initValoracionRelativa.Days > 120);

                Console.WriteLine("ValoracionApp::procesaValoracion: (campaña)campana: " + checkCampanaValoracion);
                Console.WriteLine("ValoracionApp::procesaValoracion: mas14dias: " + checkValoracion2Semanas);
                Console.WriteLine("ValoracionApp::procesaValoracion: mas120dias: " + checkValoracion4Meses);

                // The campaign is checked first. If it fires, the time-based checks are skipped.
                if (checkCampanaValoracion)
                {
                    Console.WriteLine("ValoracionApp::procesaValoracion: Se valora la versión si ha tenido al menos 15 inicios de sesión (incluye versiones anteriores). Esto es para campañas.");
                    Console.WriteLine("ValoracionApp::procesaValoracion: Siempre que no se haya enviado una valoración antes.");
                    muestraValoracion(activity, context);
                    // All three triggers save the same state. The counter resets to zero, the flag
                    // is set, the server dts becomes the new start, and the server version is
                    // stored. After that, only the 120-day path can prompt again.
                    vg.PutInt(vg.CONTADOR_VALORACION, 0, sistoperativo);
                    vg.PutInt(vg.RESQUEST_VALORACION, 1, sistoperativo); //se actualiza la variable de que ya se pidió la valoración
                    vg.PutString(vg.DTS_INIT_VALORACION, response.GetValue("dts").ToString(), sistoperativo);
                    vg.PutString(vg.VERSION_VALORACION, versionApp, sistoperativo);
                } 
                else if (checkValoracion2Semanas)
                {
                    // The 14-day prompt happens at most once while the flag is 1. For example, if
                    // 20 days have passed and the flag is 1, control falls to the 120-day test,
                    // which fails, so nothing is shown.
                    if (vg.GetInt(vg.RESQUEST_VALORACION, 0) == 0)
                    {
                        Console.WriteLine("ValoracionApp::procesaValoracion: Pasaron más de 2 semanas (14 días) desde el primer uso y no se ha enviado valoración");
                        muestraValoracion(activity, context);
                        vg.PutInt(vg.CONTADOR_VALORACION, 0, sistoperativo);
                        vg.PutInt(vg.RESQUEST_VALORACION, 1, sistoperativo); //se actualiza la variable de que ya se pidió la valoración
                        vg.PutString(vg.DTS_INIT_VALORACION, response.GetValue("dts").ToString(), sistoperativo);
                        vg.PutString(vg.VERSION_VALORACION, versionApp, sistoperativo);
                    } 
                    else if (checkValoracion4Meses)
                    {
                        // Re-prompts even though a request was already recorded. It needs more
                        // than 120 days since the stored start, which the previous trigger reset.
                        Console.WriteLine("ValoracionApp::procesaValoracion: Pasaron más de 4 meses (120 días) desde el inicio de la valoración sin importar que se haya enviado antes");
                        muestraValoracion(activity, context);
                        vg.PutInt(vg.CONTADOR_VALORACION, 0, sistoperativo);
                        vg.PutInt(vg.RESQUEST_VALORACION, 1, sistoperativo); //se actualiza la variable de que ya se pidió la valoración
                        vg.PutString(vg.DTS_INIT_VALORACION, response.GetValue("dts").ToString(), sistoperativo);
                        vg.PutString(vg.VERSION_VALORACION, versionApp, sistoperativo);
                    } 
                    else
                    {
                        Console.WriteLine("ValoracionApp::procesaValoracion: No corresponde solicitar valoracion(2)");
                    }

                } 
                else
                {                
                    Console.WriteLine("ValoracionApp::procesaValoracion: No corresponde solicitar valoracion");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ValoracionApp::procesaValoracion: Error en valoracion: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds and shows an OK/Cancel dialog from string resources. Only OK launches the store
        /// page. Cancel just releases the builder, and persisted state was already updated by the
        /// caller.
        /// </summary>
        public void muestraValoracion(AndroidX.AppCompat.App.AppCompatActivity activity, Android.Content.Context context)
        {
            AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(activity);
            alert.SetTitle(activity.Resources.GetString(Resource.String.valoracionDialogTitle));
            alert.SetMessage(activity.Resources.GetString(Resource.String.valoracionDialogContent));

            // Launches an ActionView intent on the store URI chosen by getGeoUri. The builder is
            // disposed before the activity starts.
            alert.SetPositiveButton(activity.Resources.GetString(Resource.String.dialog_ok), (sender, eventArgs) => {
                var geoUri = getGeoUri(context);
                var mapIntent = new Android.Content.Intent(Android.Content.Intent.ActionView, geoUri);
                alert.Dispose();
                activity.StartActivity(mapIntent);
                return;
            });

            // Declining only disposes the builder. Because the caller has already set the
            // requested flag, declining still counts as a request.
            alert.SetNegativeButton(activity.Resources.GetString(Resource.String.dialog_cancelar), (sender, eventArgs) => {
                alert.Dispose();
                return;
            });
            alert.Show();
        }

        /// <summary>
        /// Maps the running package name to its store details URI so each branded build opens its
        /// own listing.
        /// </summary>
        Android.Net.Uri getGeoUri(Android.Content.Context context)
        {
            Android.Net.Uri geoUri = null;
            switch (context.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":                    
                    geoUri = Android.Net.Uri.Parse("market://details?id=cl.fenbetor.SchoolNet_Mobile");
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                    geoUri = Android.Net.Uri.Parse("market://details?id=cl.fenbetor.pelrefenfamilia");
                    break;
                case "cl.fenbetor.Fenritro_Digital":
                    geoUri = Android.Net.Uri.Parse("market://details?id=cl.fenbetor.Fenritro_Digital");
                    break;
                case "cl.fenbetor.Colegio_Norte":
                    geoUri = Android.Net.Uri.Parse("market://details?id=cl.fenbetor.Colegio_Norte");
                    break;
                // Any package name not listed above falls back to the first listed app's URI, so a
                // new build needs its own case here.
                default:
                    geoUri = Android.Net.Uri.Parse("market://details?id=cl.fenbetor.SchoolNet_Mobile");
                    break;
            }
            return geoUri;
        }
    }
}
