/*
 * Links an IdAlumno to one relation record read from JSON. The four int fields come from the
 * token, and IdAlumno comes from the caller.
 */
using Newtonsoft.Json.Linq;
using System;

namespace ZalvoTra
{
    #region Para conexiones

    public class IdRelFamIdFamilia
    {
        public const string JSON_ID_RELACION_FAMILIAR = "idrelacionfamiliar"; 
        public const string JSON_ID_FAMILIA = "idfamilia";
        public const string JSON_TIPO_APODERADO = "tipoapoderado";
        public const string JSON_TIPO_RELACION = "tiporelacion";

        public IdRelFamIdFamilia() { }

        /// <summary>
        /// Each of the four int reads swallows its own failure and leaves that property 0. idAlumno
        /// is assigned last and outside any try, so it is set even when every key is missing. For
        /// example, an empty object with idAlumno 7 gives IdAlumno 7 and the rest 0.
        /// </summary>
        public IdRelFamIdFamilia(JToken jsonAlumno, int idAlumno)
        {
            try
            {
                IdRelacionFamiliar = (int)jsonAlumno[JSON_ID_RELACION_FAMILIAR];
            }
            catch (Exception e)
            {

            }
           
            try
            {
                IdFamilia = (int)jsonAlumno[JSON_ID_FAMILIA];
            }
            catch (Exception e)
            {

            }

            try
            {
                TipoApoderado = (int)jsonAlumno[JSON_TIPO_APODERADO];
            }
            catch (Exception e)
            {

            }

            try
            {
                TipoRelacion = (int)jsonAlumno[JSON_TIPO_RELACION];
            }
            catch (Exception e)
            {

            }
            
            IdAlumno = idAlumno;
        }

        public int IdRelacionFamiliar { get; set; }
        public int IdFamilia { get; set; }
        public int TipoApoderado { get; set; }
        public int TipoRelacion { get; set; }
        public int IdAlumno { get; set; }
    }

    #endregion
}
