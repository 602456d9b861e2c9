/*
 * Describes a language entry stored in SQLite, keyed by Id and carrying its own selection flag.
 */
using Newtonsoft.Json;

using SQLite;
using ZalvoTra.DAL;

namespace ZalvoTra
{
	public class ListadoIdiomas
	{
		public ListadoIdiomas()
		{

		}

		[PrimaryKeyAttribute]
		public int Id { get; set; }
		public bool Seleccionado { get; set; }
		public string NombreIdioma { get; set; }
		public string NombreCultura { get; set; }
	}
}
