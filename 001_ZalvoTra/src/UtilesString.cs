/*
 * Holds JSON round-trip helpers, a thousands-separator formatter and an exception that carries a
 * numeric error code. darFormatoMoneda chooses a separator pair from the character three places
 * from the end. It then passes the integer part to helpers that leave it untouched if it already
 * contains a separator.
 */
using System;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
	public class UtilesString
	{

		public UtilesString()
		{
		}

		public static String serialize(Object o)
		{
			return JObject.FromObject(o).ToString();
		}

		public static Companeros deserializeCompaneros(String str)
		{
			return JObject.Parse(str).ToObject<Companeros>();
		}

		public static Alumno deserializeAlumno(String str)
		{
			return JObject.Parse(str).ToObject<Alumno>();
		}

		public static string darFormatoMoneda(string cantidad)
		{
			// Strings of three characters or fewer need no grouping and come back as they are; a
			// null argument throws here.
			if(cantidad.Length < 4)
				return cantidad;
            
			/*Esto está anticipado para soportar cambios de configuración de idioma. En colegios de Chile
             * debería retornar 100.000,54. En caso de valores enteros, retorna 100.000 
             */

			string aux;
			// A comma in this position marks two decimals: 100000,54 splits into 100000 and 54 and
			// becomes 100.000,54. A dot gives the opposite pair, so 1234.50 becomes 1,234.50.
			// Otherwise the whole string is grouped with dots.
			if (cantidad[cantidad.Length - 3].CompareTo(',') == 0)
			{
				string[] aux2 = cantidad.Split(',');
				if(aux2.Length == 2)
				{
					aux = aux2[0];
					string auxDecimales = aux2[1];
					return _darFormatoAParteEntera(aux, ".") + "," + auxDecimales;                     
				}
				else
					return cantidad;
			}
			else if (cantidad[cantidad.Length - 3].CompareTo('.') == 0)
			{
				string[] aux2 = cantidad.Split('.');
				if(aux2.Length == 2)
				{
					aux = aux2[0];
					string auxDecimales = aux2[1];
					return _darFormatoAParteEntera(aux, ",") + "." + auxDecimales;

				}
				else
					return cantidad;
			}
			else
				return _darFormatoAParteEntera(cantidad, ".");
		}

		private static string _darFormatoAParteEntera(string numero, string separadorDeMiles)
		{
			if(numero.Contains(".") || numero.Contains(","))
				return numero;
			return _insertarSeparadorDeMiles(numero, separadorDeMiles);
		}

		private static string _insertarSeparadorDeMiles(string numero, string separador)
		{
			// Inserting from the right keeps the earlier indices valid: 1234567 gets a dot at
			// index 4 and then at index 1, giving 1.234.567. Stopping at i > 0 prevents a leading
			// separator.
			for (int i = numero.Length - 3; i > 0; i -= 3)
				numero = numero.Insert(i, separador);

			return numero;
		} 

	}
	
	public class DataLayerException : Exception
	{
		public int errorCode;
		
		public const int TOKEN_ERROR = 1;
		public const int NO_RESULTS_ERROR = 2;
		public const int NULL_RESPONSE_ERROR = 3;
		public const int INTERNET_ERROR = 4;

		public DataLayerException (int errorCode) : base(){
			this.errorCode = errorCode;
		}
		
		public DataLayerException (string message, int errorCode) : base(message){
			this.errorCode = errorCode;
		}
		
		public DataLayerException (string message, Exception inner, int errorCode) : base(message, inner){
			this.errorCode = errorCode;
		}
	}


}
