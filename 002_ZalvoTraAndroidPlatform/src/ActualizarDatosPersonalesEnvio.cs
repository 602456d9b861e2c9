/*
 * Runs a fixed chain of checks on the typed e-mail and phone: an empty e-mail first, then whether
 * the phone is valid, then whether both match the stored values, then connectivity. Only after all
 * of them pass does it post the data and stamp the session with the update time. Each failed check
 * hands one helper to RunOnUiThread and returns, so at most one outcome is shown.
 */
using System;
using Plugin.Connectivity;
using PhoneNumbers;
using ZalvoTra.AL;

namespace ZalvoTra.AndroidPlatform
{
    public partial class ActualizarDatosPersonales
    {
        /// <summary>
        /// Checks the e-mail and the phone (with the chosen country prefix), then sends them when
        /// they differ from the stored ones. Runs off the UI thread; each outcome closes the
        /// sending dialog through one of the RunOnUiThread helpers.
        /// </summary>
        void EnviarInformacion()
        {
            try
            {
                string email = correo_electronico.Text.Trim();
                string numero = telefono.Text.Trim();
                if (string.IsNullOrEmpty(email))
                {
                    RunOnUiThread(RunOnUiThread3);
                    return;
                }

                string celular = null;
                try
                {
                    // The region "ZZ" means no default region, so the number only parses in
                    // international form. Prepending "+" and the prefix code builds that form; for
                    // example, code 56 and 912345678 become +56912345678.
                    PhoneNumber parsed = phoneNumberUtil.Parse("+" + prefijoSelected.Codigo + numero, "ZZ");
                    if (phoneNumberUtil.IsValidNumber(parsed))
                        celular = phoneNumberUtil.Format(parsed, PhoneNumberFormat.E164);
                }
                catch (NumberParseException)
                {
                }
                if (celular == null)
                {
                    RunOnUiThread(RunOnUiThread1);
                    return;
                }

                // Both phones are compared in E164, so a retyped number that differs only in
                // spacing counts as unchanged and nothing is sent.
                if (email == DatosPersonaleslayer.GetEmail() && celular == DatosPersonaleslayer.GetCelular())
                {
                    RunOnUiThread(RunOnUiThread);
                    return;
                }

                if (!CrossConnectivity.Current.IsConnected)
                {
                    RunOnUiThread(RunOnUiThread5);
                    return;
                }

                // If the post throws, control jumps to the outer catch, so the timestamp below is
                // not written.
                DatosPersonaleslayer.PostDatosBasicos(email, celular);
                VariablesSesionController vs = new VariablesSesionController();
                vs.PutString(vs.ULTIMO_DATO_ACTUALIZADO_USUARIO, DateTime.Now.ToString());
                RunOnUiThread(() =>
                {
                    RunOnUiThread2();
                    Finish();
                });
            }
            catch (Exception e)
            {
                Console.WriteLine("EnviarInformacion:: " + e.Message);
                RunOnUiThread(RunOnUiThread6);
            }
        }
    }
}
