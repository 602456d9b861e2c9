/*
 * Pairs two integers, read from the informes_nivel and informes_publicar JSON keys, into a
 * SQLite-net row keyed by Nivel; a missing or non-integer value is swallowed and leaves 0.
 */
#pragma warning disable 1591, 660, 661
using System;
using SQLite;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
	public class ConfigVisualizacionInformes
	{
		public const string JSON_NIVEL = "informes_nivel";
		public const string JSON_PUBLICAR = "informes_publicar";

		public ConfigVisualizacionInformes() {

		}
		
		public ConfigVisualizacionInformes(JToken json)
		{
			try{Nivel = (int)json[JSON_NIVEL];}catch(Exception e){}
			try{Publicar = (int)json[JSON_PUBLICAR];}catch(Exception e){}
		}

		[PrimaryKey]
		public int Nivel {
			get;
			set;
		}

		public int Publicar {
			get;
			set;
		}
	}
}
