/*
 * Holds a subject row built from a server JSON object and stored through SQLite with Id as primary
 * key. Integer fields are read inside try/catch, so a missing or non-numeric value leaves 0, while
 * the name is cast directly and comes out null when absent.
 */
using Newtonsoft.Json.Linq;
using SQLite;
using System;

namespace ZalvoTra
{
    public class Asignatura
    {
		public const string JSON_ID = "id";
		public const string JSON_NOMBRE_OFICIAL = "nombreoficial";
		public const string JSON_ID_PROFESOR = "idprofesor";
		public const string JSON_NIVEL_NUMERO = "nivelnumero";
        
        public Asignatura()
        {
        }

        public Asignatura(JToken json)
        {
            try
            {
                this.Id = (int)json[JSON_ID];
            }
            catch (Exception)
            {
            };
            // Not guarded: a missing key yields null, but an object or array token throws out of
            // the constructor.
            this.NombreOficial = (string)json[JSON_NOMBRE_OFICIAL];
            try
            {
                this.IdProfesor = (int)json[JSON_ID_PROFESOR];
            }
            catch (Exception)
            {
            };
            try
            {
                this.NivelNumero = (int)json[JSON_NIVEL_NUMERO];
            }
            catch (Exception)
            {
            };
        }

        //Propiedades
        [PrimaryKey]
		public int Id { get; set; }

		public string NombreOficial { get; set; }

		public int IdProfesor { get; set; }

        public int NivelNumero { get; set; }
    }
}
