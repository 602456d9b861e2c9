/*
 * Builds a configuration from a JSON object by copying four fields under matching key names. The
 * parameterless constructor leaves the fields at false and zero.
 */
using Newtonsoft.Json.Linq;

namespace ZalvoTra {
    public class RetirosCargaInicialConfig {
        public bool habilitar_retiros_sn4 { get; set; }
        public int numero_autorizados { get; set; }
        public bool permitir_retiros_apoderado { get; set; }
        public int usuario_autorizado { get; set; }

        /// <summary>
        /// Each key must be present with a convertible value. A missing key or a null json throws
        /// instead of falling back to a default.
        /// </summary>
        public RetirosCargaInicialConfig(JObject json) {
            habilitar_retiros_sn4 = (bool)json.GetValue ("habilitar_retiros_sn4");
            numero_autorizados = (int)json.GetValue ("numero_autorizados");
            permitir_retiros_apoderado = (bool)json.GetValue ("permitir_retiros_apoderado");
            usuario_autorizado = (int)json.GetValue ("usuario_autorizado");
        }

        public RetirosCargaInicialConfig () { }
    }
}
