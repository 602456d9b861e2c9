/*
 * Tax document record stored in SQLite with Id as primary key and built from a JObject. Each key
 * is read in its own try/catch, so a missing or malformed value keeps the initialiser default (-1,
 * empty string, false) while the other fields still load.
 */
namespace ZalvoTra
{
	using System;

	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	using SQLite;


    public class TaxDocument {
		public DateTime CreatedAt { get; set; }

		// Updated at can be null, nullable type required
		public DateTime? UpdatedAt { get; set; }

		// Primary Key: id
		[PrimaryKey]
		public int Id { get; set; } = -1;
		public int IdRelacionFamiliar { get; set; } = -1;
		public int Folio { get; set; } = -1;
		public string Type { get; set; } = "";
		public DateTime EmissionDate { get; set; }
		public string Amount { get; set; } = "";
		public bool Paid { get; set; }
		public bool Digital { get; set; }

		public TaxDocument()
		{

		}

		public TaxDocument(JObject json)
		{
			try
			{
				this.Id = (int)json.SelectToken("id");
			}
			catch
			{
			}

			try
			{
				this.CreatedAt = (DateTime)json.SelectToken("created_at");
			}
			catch
			{
				// Both dates fall back to today when their key is missing or not a date. UpdatedAt
				// differs, because its nullable cast yields null for an absent key.
				this.CreatedAt = DateTime.Today;
			}

			try
			{
				this.UpdatedAt = (DateTime?)json.SelectToken("updated_at");
			}
			catch
			{
			}

			try
			{
				this.IdRelacionFamiliar = (int)json.SelectToken("idrelacionfamiliar");
			}
			catch
			{
			}

			try
			{
				this.Folio = (int)json.SelectToken("folio");
			}
			catch
			{
			}

			try
			{
				this.Type = (string)json.SelectToken("tipo") ?? "";
			}
			catch
			{
			}

			try
			{
				this.EmissionDate = (DateTime)json.SelectToken("fechaemision");
			}
			catch
			{
				this.EmissionDate = DateTime.Today;
			}

			try
			{
				this.Amount = (string)json.SelectToken("monto") ?? "";
			}
			catch
			{
			}

			try
			{
				// True only when pagada converts to 1; a value of 0 gives false, and a missing key
				// leaves false.
				this.Paid = ((int)json.SelectToken("pagada") == 1);
			}
			catch
			{
			}

			try
			{
				this.Digital = ((int)json.SelectToken("digital") == 1);
			}
			catch
			{
			}
		}
	}
}
