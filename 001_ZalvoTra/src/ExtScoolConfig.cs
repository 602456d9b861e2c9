/*
 * Holds extracurricular settings with fallback values, so a partial JSON object still yields a
 * usable configuration.
 */
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class ExtScoolConfig
    {
        public string MensajeAdmin;
        public bool PermitirTopeHorario;
        public bool PermitirEliminarExt;
        public bool RespetarMontoInscripcion;
        public bool PermitirCambiarActividad;
        public bool PermitirPagoEnLinea;
        public bool WebPayActive;
        /// <summary>
        /// These defaults match the catch fallbacks in the JSON constructor: only
        /// RespetarMontoInscripcion starts true.
        /// </summary>
        public ExtScoolConfig()
        {
            MensajeAdmin = "";
            PermitirTopeHorario = false;
            PermitirEliminarExt = false;
            RespetarMontoInscripcion = true;
            PermitirCambiarActividad = false;
            PermitirPagoEnLinea = false;
            WebPayActive = false;
        }

        /// <summary>
        /// A missing or non-boolean key makes the bool cast throw and falls back to the default. So
        /// {"webpay_active": true} gives WebPayActive true and RespetarMontoInscripcion true. A
        /// missing mensaje_admin does not throw, leaving MensajeAdmin null rather than empty.
        /// </summary>
        public ExtScoolConfig(JObject json)
        {
            try { MensajeAdmin = (string)json.SelectToken("mensaje_admin"); } catch { MensajeAdmin = ""; }
            try { PermitirTopeHorario = (bool)json.SelectToken("permitir_tope_horario"); } catch { PermitirTopeHorario = false; }
            try { PermitirEliminarExt = (bool)json.SelectToken("permitir_eliminar_ext"); } catch { PermitirEliminarExt = false; }
            try { RespetarMontoInscripcion = (bool)json.SelectToken("respetar_monto_inscripcion"); } catch { RespetarMontoInscripcion = true; }
            try { PermitirCambiarActividad = (bool)json.SelectToken("permitir_cambiar_actividad"); } catch { PermitirCambiarActividad = false; }
            try { PermitirPagoEnLinea = (bool)json.SelectToken("permitir_pago_en_linea"); } catch { PermitirPagoEnLinea = false; }
            try { WebPayActive = (bool)json.SelectToken("webpay_active"); } catch { WebPayActive = false; }
        }
    }
}
