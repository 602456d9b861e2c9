/*
 * Holds a request motive as a SQLite row keyed by Uuid, built either from the JSON keys "uuid" and
 * "motivo" or from a motive text alone.
 */
using Newtonsoft.Json.Linq;
using SQLite;
using System;

namespace ZalvoTra
{
    public class MotivoSolicitud
    {
        [PrimaryKey]
        public String Uuid { get; set; }
        public String Motivo { get; set; }

        public MotivoSolicitud() { }

        /// <summary>
        /// Sets only Motivo; Uuid stays null.
        /// </summary>
        public MotivoSolicitud(String motivo) {
            Motivo = motivo;
        }

        public MotivoSolicitud(JObject jObject)
        {
            try { Uuid = (string)jObject["uuid"]; } catch (Exception e) { }
            try { Motivo = (string)jObject["motivo"]; } catch (Exception e) { }
        }

        public override string ToString()
        {
            return Motivo;
        }
    }
}
