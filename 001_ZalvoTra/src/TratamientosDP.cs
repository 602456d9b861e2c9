/*
 * Treatment record for a student, stored in SQLite with Id as primary key, parsed from JSON and
 * serialized back with toJSON. TratamientoDPDAO filters on isNewLocalData, while isBtnNewValue is
 * marked Ignore and is never stored.
 */
namespace ZalvoTra
{
	using System;
	using System.Linq;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using SQLite;

    public class TratamientosDP
	{
		[PrimaryKey]
		public int Id {
			get;
			set;
		}

		public string Tratamiento {
			get;
			set;
		}

		public string Fecha {
			get;
			set;
		}

		public int IdAlumno {
			get;
			set;
		}

		[Ignore]
		public bool isBtnNewValue {
			get;
			set;
		}

		public bool isNewLocalData {
			get;
			set;
		}

		// Constructor Data personal.
		public TratamientosDP() {
        }

		public TratamientosDP(bool isBtnNewData) {
			isBtnNewValue = isBtnNewData;
		}

		public TratamientosDP (JToken json, int idAlumno)
		{
			try {
				Id = (int) json[JSON_ID];
			} catch (Exception) {
				Id = 0;
			}

			try {
				// A missing key does not throw here, because casting a null token to string gives
				// null, so Tratamiento stays null. The empty-string fallback applies only when the
				// cast fails.
				Tratamiento = (string) json[JSON_TRATAMIENTO];
			} catch (Exception) {
				Tratamiento = "";
			}

			try {
				Fecha = (string) json[JSON_FECHA];
			} catch (Exception) {
				Fecha = "";
			}

			IdAlumno = idAlumno;

			// isNewLocalData is false for data coming from the server. When it is TRUE, the data is pending to be sent as new.
			isBtnNewValue = false;
			isNewLocalData = false;

		}


		/// <summary>
		/// Sends Tratamiento, Fecha and IdAlumno but not Id.
		/// </summary>
		public JObject toJSON() {
			JObject json = new JObject ();
			json.Add (JSON_TRATAMIENTO, Tratamiento);
			json.Add (JSON_FECHA, Fecha);
			json.Add (JSON_ID_ALUMNO, IdAlumno);
			return json;
		}

		public const string JSON_ID = "tratID";
		public const string JSON_TRATAMIENTO = "tratObservacion";
		public const string JSON_FECHA = "tratNotificacion";
		public const string JSON_ID_ALUMNO = "idalumno";
    }
}
