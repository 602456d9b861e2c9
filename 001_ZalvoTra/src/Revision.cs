/*
 * Holds a teacher's revision of one iteration and the files attached to it, built field by field
 * from server JSON. Each property is read inside its own try/catch with an empty handler, so a
 * value that fails to convert leaves that property at its default and the remaining fields are
 * still read. RevisionAdjunto rows are tied to their revision by the iteration number passed to
 * their constructor, which the DAO uses to list them, and the DAO picks the revision with the
 * highest Iteracion.
 */
using System;

using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class Revision
    {
        /// <summary>
        /// Read from JSON but not used by the DAO queries, which select revisions by Iteracion
        /// instead.
        /// </summary>
        public string UuidIteracion { get; set; }
        public int Iteracion { get; set; }
        public string Status { get; set; }
        public string StatusDescripcion { get; set; }
        public string TarEntregaFecha { get; set; }
        public string ObservacionProfesor { get; set; }
        public string ObservacionAlumno { get; set; }
        public string VerRevision { get; set; }

        public Revision()
        {
        }

        /// <summary>
        /// For string fields a missing key never reaches the catch, because the (string) cast
        /// returns null; exceptions come from values that cannot convert, such as an object or
        /// array where text is expected.
        /// </summary>
        public Revision(JObject jObject)
        {
            try
            {
                UuidIteracion = (string)jObject["uuid_iteracion"];
            }
            catch (Exception e)
            {

            }

            try
            {
                // A missing or null iteracion does throw here, since an int cast cannot return
                // null; the catch swallows it and Iteracion stays 0. Example: a payload without
                // iteracion gives Iteracion 0, and the DAO's highest-iteration lookup then counts
                // this row as iteration 0.
                Iteracion = (int)jObject["iteracion"];
            }
            catch (Exception e)
            {

            }

            try
            {
                Status = (string)jObject["status"];
            }
            catch (Exception e)
            {

            }

            try { 
                 StatusDescripcion = (string)jObject["status_descripcion"];
            }
            catch (Exception e)
            {

            }

            try { 
                 TarEntregaFecha = (string)jObject["tar_entrega_fecha"];
            }
            catch (Exception e)
            {

            }

            try { 
                ObservacionProfesor = (string)jObject["observacion_profesor"];
            }
            catch (Exception e)
            {

            }

            try { 
                ObservacionAlumno = (string)jObject["observacion_alumno"];
            }
            catch (Exception e)
            {

            }

            try { 
                VerRevision = (string)jObject["ver_revision"];
            }
            catch (Exception e)
            {

            }
        }
    }

    /// <summary>
    /// Attachment of a revision, matched to it by Iteracion rather than by a uuid.
    /// </summary>
    public class RevisionAdjunto
    {
        public int Iteracion { get; set; }
        public string Uuid { get; set; }
        public string Nombre { get; set; }
        public string Pdf { get; set; }
        public string Tipo { get; set; }
        public string Url { get; set; }
        public string Correccion { get; set; }
        public string NombreAlumno { get; set; }
        public string CreadoElFecha { get; set; }
        public string CreadoElHora { get; set; }
        public string Bucket { get; set; }
        /// <summary>
        /// Spelled Filepath here, unlike FilePath in the other attachment classes, so code copying
        /// between them must use each spelling.
        /// </summary>
        public string Filepath { get; set; }
        public string Mime { get; set; }

        public RevisionAdjunto()
        {
        }

        public RevisionAdjunto(JObject jObject, int iteracion)
        {

            // Assigned from the caller before any try block, so it is set even when every JSON
            // field fails; obtenerAdjuntosRevisionActividadesEscolaresDetalle selects rows on it.
            Iteracion = iteracion;

            try
            {
                // When the key is absent Uuid stays null, and the single-row delete's Uuid ==
                // @Uuid comparison never matches a null column, so only the whole-table delete
                // removes such a row.
                Uuid = (string)jObject["uuid"];
            }
            catch (Exception e)
            {
            }

            try { 
                Nombre = (string)jObject["nombre"];
            }
            catch (Exception e)
            {

            }

            try
            {
                Pdf = (string)jObject["pdf"];
            }
            catch (Exception e)
            {

            }

            try
            {
                Tipo = (string)jObject["tipo"];
            }
            catch (Exception e)
            {

            }

            try
            {
                Url = (string)jObject["url"];
            }
            catch (Exception e)
            {

            }

            try
            {
                Correccion = (string)jObject["correccion"];
            }
            catch (Exception e)
            {

            }

            try { 
                NombreAlumno = (string)jObject["nombre_alumno"];
            }
            catch (Exception e)
            {

            }

            try { 
                CreadoElFecha = (string)jObject["creado_el_fecha"];
            }
            catch (Exception e)
            {

            }

            try { 
                CreadoElHora = (string)jObject["creado_el_hora"];
            }
            catch (Exception e)
            {

            }

            try { 
                Bucket = (string)jObject["bucket"];
            }
            catch (Exception e)
            {

            }

            try { 
                Filepath = (string)jObject["filepath"];
            }
            catch (Exception e)
            {

            }

            try { 
                Mime = (string)jObject["mime"];
            }
            catch (Exception e)
            {

            }
        }
    }
}
