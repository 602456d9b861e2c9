/*
 * Holds a teacher's name parts, email and photo value as read from the server and stored through
 * SQLite keyed by Id. Only the id is guarded, so a missing or non-numeric id leaves 0, while the
 * text fields come out null when absent and throw when the token is an object or array.
 */
using SQLite;
using System;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Newtonsoft.Json;

namespace ZalvoTra
{
    public class Profesor
    {
		public const string JSON_ID = "id";
		public const string JSON_NOMBRES = "nombres";
		public const string JSON_AP_PATERNO = "appaterno";
		public const string JSON_AP_MATERNO = "apmaterno";
		public const string JSON_EMAIL = "email";
		public const string JSON_FOTO = "foto";

		public Profesor()
        {
        }

        public Profesor(JToken json)
        {
            try
            {
                this.Id = (int)json[JSON_ID];
            }
            catch (Exception)
            {
            };
            this.Nombres = (string)json[JSON_NOMBRES];
            this.ApPaterno = (string)json[JSON_AP_PATERNO];
            this.ApMaterno = (string)json[JSON_AP_MATERNO];
            this.Email = (string)json[JSON_EMAIL];
            this.Foto = (string)json[JSON_FOTO];
        }

        //Propiedades
        [PrimaryKey]
		public int Id { get; set; }

		public string Nombres { get; set; }

		public string ApPaterno { get; set; }

		public string ApMaterno { get; set; }

        public string Email { get; set; }

		public string Foto { get; set; }
    }
}
