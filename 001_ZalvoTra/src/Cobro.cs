/*
 * Holds one collection advice as a local SQLite row keyed by Id. It can be built empty or from an
 * API JSON object. The JSON constructor reads each field in its own try, so a missing or
 * unconvertible value leaves that field at its default and does not stop the others.
 */
using System;
using SQLite;

namespace ZalvoTra
{
	public class Cobro
	{

		[PrimaryKey]
		public int Id { get; set; }
		public DateTime FechaEmision { get; set; }
		/// <summary>
		/// Nullable, so an advice without a due date stays null.
		/// </summary>
		public DateTime? FechaVencimiento { get; set; }
		public string MontoNeto { get; set; }
		public string Intereses { get; set; }
		public string SaldoAnterior { get; set; }
		public string MontoAPagar { get; set; }
		public string Moneda { get; set; }
		public int Publica { get; set; }
		public string Llave { get; set; }

		public Cobro() { }

        public Cobro(Newtonsoft.Json.Linq.JObject json) {
			try { Id = (int)json.SelectToken("id"); } catch { }
			try { FechaEmision = (DateTime)json.SelectToken("fechaemision"); } catch { }
			try { FechaVencimiento = (DateTime?)json.SelectToken("fechavencimiento"); } catch { }
			// Only the net amount and the amount to pay go through darFormatoMoneda; interest and
			// previous balance are kept as the raw strings.
			try { MontoNeto = UtilesString.darFormatoMoneda((string)json.SelectToken("montoneto")); } catch { }
			try { Intereses = (string)json.SelectToken("intereses"); } catch { }
			try { SaldoAnterior = (string)json.SelectToken("saldoanterior"); } catch { }
			try { MontoAPagar = UtilesString.darFormatoMoneda((string)json.SelectToken("montoapagar")); } catch { }
			try { Moneda = (string)json.SelectToken("moneda"); } catch { }
			try { Publica = (int)json.SelectToken("publica"); } catch { }
			try { Llave = (string)json.SelectToken("llave"); } catch { }
        }
    }
}
