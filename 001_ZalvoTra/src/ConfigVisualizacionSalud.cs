/*
 * Maps one health-section visibility row per level from JSON; each field has its own try, so a
 * missing or unconvertible value leaves that property 0.
 */
using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalvoTra
{
	public class ConfigVisualizacionSalud
	{
		#region "Constructor"
		public ConfigVisualizacionSalud ()
		{

		}

		public ConfigVisualizacionSalud(JToken json)
		{
		try{Nivel = (int)json["salud_nivel"];}catch{}
		try{Publicar = (int)json["salud_publicar"];}catch{}
			try{Visitas = (int)json["salud_visitas"];}catch{}
			try{VisitasViejas = (int)json["salud_visitasviejas"];}catch{}
			try{Controles = (int)json["salud_controles"];}catch{}
		}
		#endregion

		/// <summary>
		/// Primary key, so saving a second config with the same level replaces the first.
		/// </summary>
		[PrimaryKey]
		public int Nivel{get;set;}

		public int Publicar{ get; set; }

		public int Visitas{ get; set; }

		public int VisitasViejas{ get; set; }

		public int Controles{ get; set; }
	}
}
