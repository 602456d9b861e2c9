/*
 * Models one extracurricular activity read from a JSON object, with helpers for cost text, seat
 * counts and whether enrollment goes by application. Each field is read in its own try block, so
 * one bad value cannot stop the others from loading.
 */
using Newtonsoft.Json.Linq;
using System;

namespace ZalvoTra
{
	public class ExtracurricularesActividad
	{
		public string Uuid { get; set; }
		public string Nombre { get; set; }
		public string Profesor { get; set; }
		public string Costo { get; set; }
		public string CostoSinFormato { get; set; }
		public bool PagoPendiente { get; set; }
		public string Moneda { get; set; }
		public string Horario { get; set; }
		public string Descripcion { get; set; }
		public string Lugar { get; set; }

		public DateTime? CierrePostulaciones { get; set; }
		public int Cupo { get; set; }
		public int Sobrecupo { get; set; }
		public int Inscritos { get; set; }

		private const string PRIORIDAD_POSTULACION = "por_postulacion";
		private const string PRIORIDAD_ORDEN = "orden_insc";
		public string Prioridad { get; set; }

		public DateTime? FechaInicio { get; set; }
		public DateTime? FechaTermino { get; set; }
		public string Periodo { get; set; }
		public bool InTheCart { get; set; }

		public int IDST_child { get; set; }
		public string UUID_child { get; set; }

		public string UUID_parent { get; set; }
		public string UUID_level { get; set; }
		public string Section { get; set; }

		public ExtracurricularesActividad()
		{
		}

		public ExtracurricularesActividad(JObject json)
		{
			// SelectToken gives null for an absent key, and casting a null token to string yields
			// null. String properties can therefore end up null, and the catch fallback applies
			// only when the cast throws, such as for an object or array value.
			try
			{
				Uuid = (string)json.SelectToken("uuid_activity");
			}
			catch
			{
				Uuid = "";
			}

			try
			{
				Nombre = (string)json.SelectToken("nombreExt");
			}
			catch
			{
				Nombre = "";
			}

			try
			{
				Profesor = (string)json.SelectToken("profesor");
			}
			catch
			{
				Profesor = "";
			}

			try
			{
				Costo = (string)json.SelectToken("monto");
			}
			catch
			{
				Costo = "0";
			}

			try
			{
				CostoSinFormato = (string)json.SelectToken("monto_sin_formato");
			}
			catch
			{
				CostoSinFormato = "0";
			}

			try
			{
				PagoPendiente = (bool)json.SelectToken("pendiente_pago");
			}
			catch
			{
				// An absent or unconvertible pendiente_pago counts as pending, since casting a
				// null token to bool throws.
				PagoPendiente = true;
			}

			try
			{
				Moneda = (string)json.SelectToken("moneda");
			}
			catch
			{
				Moneda = "";
			}

			try
			{
				Horario = (string)json.SelectToken("horario");
			}
			catch
			{
				Horario = "";
			}

			try
			{
				Descripcion = (string)json.SelectToken("descripcion");
			}
			catch
			{
				Descripcion = "";
			}

			try
			{
				Lugar = (string)json.SelectToken("lugar");
			}
			catch
			{
				Lugar = "";
			}

			try
			{
				// A null token casts to a null DateTime?, so DateTime.Today is used only when the
				// value exists but cannot convert.
				CierrePostulaciones = (DateTime?)json.SelectToken("cierrePost");
			}
			catch
			{
				CierrePostulaciones = DateTime.Today;
			}

			try
			{
				Cupo = (int)json.SelectToken("cupo");
			}
			catch
			{
				Cupo = 0;
			}

			try
			{
				Sobrecupo = (int)json.SelectToken("sobrecupo");
			}
			catch
			{
				Sobrecupo = 0;
			}

			try
			{
				string inscritos = (string)json.SelectToken("inscritos");
				// The count arrives as a string. int.Parse throws on null or non-numeric text,
				// which leaves 0.
				Inscritos = int.Parse(inscritos);
			}
			catch
			{
				Inscritos = 0;
			}

			try
			{
				Prioridad = (string)json.SelectToken("prioridad");
			}
			catch
			{
				Prioridad = "";
			}

			try
			{
				// This has no fallback: on a failed conversion the start and end dates stay null.
				FechaInicio = (DateTime?)json.SelectToken("fecha_ini_ext");
			}
			catch
			{
			}

			try
			{
				FechaTermino = (DateTime?)json.SelectToken("fecha_fin_ext");
			}
			catch
			{
			}
			
			try
			{
				Periodo = (string)json.SelectToken("nombre_periodo");
			}
			catch
			{
				Periodo = "";
			}

			try
			{
				InTheCart = (bool)json.SelectToken("in_the_cart");
			}
			catch
			{
				InTheCart = false;
			}

			try
			{
				IDST_child = (int)json.SelectToken("idst_child");
			}
			catch
			{
				IDST_child = 0;
			}

			try
			{
				UUID_child = (string)json.SelectToken("uuid_child");
			}
			catch
			{
				UUID_child = "";
			}

			try
			{
				UUID_parent = (string)json.SelectToken("uuid_parent");
			}
			catch
			{
				UUID_parent = "";
			}

			try
			{
				UUID_level = (string)json.SelectToken("uuid_level");
			}
			catch
			{
				UUID_level = "";
			}

			try
			{
				Section = (string) json.SelectToken("section");
			}
			catch
			{
				Section = "";
			}
		}

		public string GetCostoEnFormatoMoneda() {
			// For example, Costo "1.500" and Moneda "USD" give "1.500 USD". A null part becomes
			// empty, leaving a stray space.
			return Costo +" "+ Moneda;
		}
		public int GetCuposDisponibles() {
			// Overbooking seats count as capacity: Cupo 20, Sobrecupo 5 and Inscritos 23 give 2.
			// The result goes negative when enrollment exceeds both.
			return Cupo + Sobrecupo - Inscritos;
		}
		public int GetTotalCupos() {
			return Cupo + Sobrecupo;
		}
		/// <summary>
		/// This returns true for section espera, or for any non-empty Prioridad other than
		/// orden_insc, such as por_postulacion. It returns false for null, empty or orden_insc.
		/// </summary>
		public bool EsPorPostulacion() {
			if (Section == "espera")
			{
				return true;
			}

			if (!string.IsNullOrEmpty(Prioridad) && 
				Prioridad != PRIORIDAD_ORDEN) {
				return true;
			}

			return false;
		}

	}
}
