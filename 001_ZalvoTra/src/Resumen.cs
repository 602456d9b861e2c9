/*
 * Holds one student's summary (final grade, official final grade, attendance) as a SQLite row,
 * built either empty or from a JSON token read through the key constants below.
 */
using Newtonsoft.Json.Linq;
using System;

namespace ZalvoTra
{
	public class Resumen
	{

		public const String JSON_ID_ALUMNO = "idalumno";
		public const String JSON_PROM_FINAL = "final";
		public const String JSON_PROM_FINAL_OFICIAL = "finaloficial";
		public const String JSON_ASISTENCIA = "porcasist";

		public Resumen()
		{
			IdAlumno = 0;
			PromFinal = "";
			PromFinalOficial = "";
			Asistencia = "";
		}

		public Resumen(JToken jsonAlumno)
		{

			// Each field is read separately, so one missing or unconvertible value falls back on
			// its own without losing the others; a non-numeric id becomes 0.
			try { IdAlumno = (int)jsonAlumno[JSON_ID_ALUMNO]; }
			catch (Exception) { IdAlumno = 0; }
			try { PromFinal = (String)jsonAlumno[JSON_PROM_FINAL]; }
			catch { PromFinal = ""; }
            try { PromFinalOficial = (String)jsonAlumno[JSON_PROM_FINAL_OFICIAL]; }
            catch { PromFinalOficial = ""; }
			try { Asistencia = (String)jsonAlumno[JSON_ASISTENCIA]; }
			catch { Asistencia = ""; }

		}

		/// <summary>
		/// Keys the row by IdAlumno, so storing two summaries with the same student id collides.
		/// </summary>
		[SQLite.PrimaryKey]
		public int IdAlumno { get; set; }
		public String PromFinal { get; set; }
        public String PromFinalOficial { get; set; }
		public String Asistencia { get; set; }

	}
}
