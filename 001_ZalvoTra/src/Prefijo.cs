using System;
using System.IO;
using SQLite;
using ZalvoTra.DAL;
using System.Reflection;

namespace ZalvoTra
{
	/// <summary>
	/// Entidad que representa un Prefijo
	/// </summary>
	public class Prefijo
	{
		//constructor
		public Prefijo()
		{

		}

		/// <summary>
		/// Obtiene o establece el nombre del pa’s en español
		/// </summary>
		/// <returns>The nombre.</returns>
		public string Nombre { get; set; }

		/// <summary>
		/// Obtiene o establece el nombre del pa’s en inglés
		/// </summary>
		/// <returns>The nombre ingles.</returns>
		public string NombreIngles { get; set; }

		/// <summary>
		/// Obtiene o establece las inicales del país.
		/// </summary>
		/// <returns>The codigo pa’s.</returns>
		public string CodigoPais { get; set; }

		/// <summary>
		/// Obtiene o establece el prefijo/código del país
		/// ESTE DEBIERA SER EL PK PERO HAY UN SERIO PROBLEMA, EN EL ID NO HAY CORRELATIVO Y PUEDE HABER PROBLEM
		/// </summary>
		/// <returns>The codigo.</returns>
		[PrimaryKey]
		public string Codigo { get; set; }

		/// <summary>
		/// Obtiene o establece la codificación unicode de la bandera de alguna cultura
		/// </summary>
		/// <returns>The codigo bandera.</returns>
		public string BanderaUnicode { get; set; }

		/// <summary>
		/// Obtiene o establece la bandera en base64, de ocuparse
		/// Pasan varias cosas mientras tanto
		/// </summary>
		/// <returns>La bandera base64.</returns>
		public string BanderaBase64 { get; set; }

		// funciones

		/// <summary>
		/// Metodo en reemplazo de .ToString
		/// </summary>
		/// <returns>Cadena que corresponde a la concatenación del código del país + " " + código prefijo
		public override string ToString()
		{
			// Yields e.g. "CL 56" when CodigoPais is "CL" and Codigo is "56".
			return CodigoPais + " " + Codigo;
		}

		/// <summary>
		/// Carga el CSV de los prefijos
		/// </summary>
		public static void LoadCsv()
		{
			// The resource name must match the embedded file's namespace path.
			Stream inputStream = typeof(Prefijo).GetTypeInfo().Assembly.GetManifestResourceStream("ZalvoTra.listadopaises.csv");

			PrefijoDao prefijoDao = new PrefijoDao();

			using (StreamReader streamReader = new StreamReader(inputStream))
			{
				while (!streamReader.EndOfStream)
				{
					var line = streamReader.ReadLine();
					var values = line.Split(';');

					// Lines without exactly six ';'-separated fields are skipped, so a field
					// containing ';' drops the line.
					if (values.Length == 6)
					{
						Prefijo p = new Prefijo();
						p.Nombre = values[0];
						p.NombreIngles = values[1];
						p.CodigoPais = values[2];
						p.Codigo = values[3];
						p.BanderaUnicode = values[4];
						p.BanderaBase64 = values[5];

						// Codigo is the key, so countries sharing a prefix overwrite each other
						// and the last one read wins.
						prefijoDao.Insert(p);
					}
				}
			}


		}

	}
}
