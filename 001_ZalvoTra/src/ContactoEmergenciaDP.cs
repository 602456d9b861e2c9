/*
 * Models one emergency contact for a student, received as server JSON and stored as a SQLite row
 * keyed by Id. The JSON constructor reads every field in its own try block, falling back to 0 or
 * an empty string. It clears both flags so the row counts as server data. toJSON builds the
 * outgoing object from name, student id, relation and phones, without Id or the flags.
 */
using Newtonsoft.Json.Linq;
using SQLite;
using System;

namespace ZalvoTra
{
    public class ContactoEmergenciaDP
    {

        public const string JSON_ID = "id";
        public const string JSON_NOMBRE = "nombre";
        public const string JSON_ID_ALUMNO = "idalumno";
        public const string JSON_RELACION = "relacion";
        public const string JSON_TELEFONOS = "fonos";
        public ContactoEmergenciaDP()
        {
        }

        public ContactoEmergenciaDP(Boolean isBtnNewData)
        {
            this.isBtnNewValue = isBtnNewData;
        }

        /// <summary>
        /// For absent keys, the int casts throw and give 0, while the string casts return null. The
        /// empty string replaces only tokens that cannot be read as text.
        /// </summary>
        public ContactoEmergenciaDP(JToken json)
        {
            try
            {
                this.Id = (int)json[JSON_ID];
            }
            catch (Exception)
            {
                this.Id = 0;
            }
            try
            {
                this.Nombre = (string)json[JSON_NOMBRE];
            }
            catch (Exception)
            {
                this.Nombre = "";
            }
            try
            {
                this.Relacion = (string)json[JSON_RELACION];
            }
            catch (Exception)
            {
                this.Relacion = "";
            }
            try
            {
                this.Telefonos = (string)json[JSON_TELEFONOS];
            }
            catch (Exception)
            {
                this.Telefonos = "";
            }
            try
            {
                this.IdAlumno = (int)json[JSON_ID_ALUMNO];
            }
            catch (Exception)
            {
                this.IdAlumno = 0;
            }
            this.isBtnNewValue = false;
            this.isNewLocalData = false;
        }


        public JObject toJSON()
        {
            JObject contacto = new JObject();
            contacto.Add(ContactoEmergenciaDP.JSON_NOMBRE, this.Nombre);
            contacto.Add(ContactoEmergenciaDP.JSON_ID_ALUMNO, this.IdAlumno);
            contacto.Add(ContactoEmergenciaDP.JSON_RELACION, this.Relacion);
            contacto.Add(ContactoEmergenciaDP.JSON_TELEFONOS, this.Telefonos);
            return contacto;
        }

        /// <summary>
        /// Id has no auto-increment, so two contacts saved with the default Id 0 overwrite each
        /// other through InsertOrReplace.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Relacion { get; set; }
        public string Telefonos { get; set; }
        public int IdAlumno { get; set; }
        [Ignore]
        public Boolean isBtnNewValue { get; set; }
        public Boolean isNewLocalData { get; set; }

    }
}
