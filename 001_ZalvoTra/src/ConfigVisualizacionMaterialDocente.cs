/*
 * Holds the teaching-material display settings for one level (Nivel, Publicar), stored in SQLite
 * with Nivel as key. It is filled from JSON either by the constructor (md_nivel, md_publicar) or
 * by BuildMaterialDocenteConfig (nivel, md_publicar).
 */
using Newtonsoft.Json.Linq;
using SQLite;
namespace ZalvoTra
{
	public class ConfigVisualizacionMaterialDocente
	{
		public ConfigVisualizacionMaterialDocente () {}

		/// <summary>
		/// Constructor usado cuando se busca el config del endpoint de MDocente
		/// </summary>
		/// <param name="json">Json.</param>
		public ConfigVisualizacionMaterialDocente (JToken json) {
			// If a value is absent or cannot convert to int, the cast throws and the empty catch
			// leaves the property at 0.
			try {
				this.Nivel = (int)json["md_nivel"];
			} catch {
			}

			try {
				this.Publicar = (int)json["md_publicar"];
			} catch {
			}
		}

		public static ConfigVisualizacionMaterialDocente BuildMaterialDocenteConfig (JToken json) {
			ConfigVisualizacionMaterialDocente config = new ConfigVisualizacionMaterialDocente ();

			try {
				// This reads nivel, not md_nivel, so the two entry points accept differently
				// shaped JSON.
				config.Nivel = (int)json["nivel"];
			} catch {
			}

			try {
				config.Publicar = (int)json["md_publicar"];
			} catch {
			}

			return config;
		}

		[PrimaryKey]
		public int Nivel { get; set; }

		public int Publicar { get; set; }
		 
	}
}
