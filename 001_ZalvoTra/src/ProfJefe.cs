/*
 * Maps four string JSON keys onto a SQLite-net row keyed by Curso. Every read is a plain string
 * cast, so absent keys become null, and only a value that cannot convert to a string, such as an
 * object, throws out of the constructor.
 */
#pragma warning disable 1591, 660, 661
using SQLite;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
	public class ProfJefe
	{
		public const string JSON_CURSO = "curso";
		public const string JSON_FOTO = "foto";
		public const string JSON_MAIL = "mail";
		public const string JSON_NOMBRE_COMPLETO = "nombrecompleto";
		

		public ProfJefe() {
			

		}

		public ProfJefe(JToken jsonColegio) {
			Curso = (string)jsonColegio[JSON_CURSO];
			Foto = (string)jsonColegio[JSON_FOTO];
			Mail = (string)jsonColegio[JSON_MAIL];
			NombreCompleto = (string)jsonColegio[JSON_NOMBRE_COMPLETO];
		}

		[PrimaryKey]
		public string Curso {
			get;
			set;
		}

		public string Foto {
			get;
			set;
		}

		public string Mail {
			get;
			set;
		}

		public string NombreCompleto {
			get;
			set;
		}

	}
}
