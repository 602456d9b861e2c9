/*
 * Two schedule records parsed from JSON: HorarioAlumno is one class slot for a student, and
 * DefinicionHoraria is the time span of one numbered period for a level. Every field is read in
 * its own try, so a missing or malformed key leaves only that property at its default (0 or null)
 * and the rest still load.
 */
using Newtonsoft.Json.Linq;

namespace	ZalvoTra
{
	public class HorarioAlumno
	{
		public HorarioAlumno ()
		{
		}

		public HorarioAlumno(JToken json)
		{
			try{IdAlumno = (int)json["idalumno"];}catch{}
			try{Id = (int)json["id"];}catch{}
			try{NumeroDia = (int)json["numerodia"];}catch{}
			try{NumeroHora = (int)json["numerohora"];}catch{}
			try{IdAsignatura = (int)json["idasignatura"];}catch{}
			// The subject name comes from the "nombreinterno" key.
			try{NombreAsignatura = (string)json["nombreinterno"];}catch{}
			try{NombreProfesor = (string)json["nombreprofesor"];}catch{}
			try{Sala = (string)json["sala"];}catch{}
			try{Desde = (string)json["desde"];}catch{}
			try{Hasta = (string)json["hasta"];}catch{}
		}

		public int IdAlumno{get;set;}
		public int Id{get;set;}
		public int NumeroDia{get;set;}
		public int NumeroHora{get;set;}
		public int IdAsignatura{get;set;}
		public string NombreAsignatura{get;set;}
		public string NombreProfesor{get;set;}
		public string Sala{get;set;}
		public string Desde{get;set;}
		public string Hasta{get;set;}
		/// <summary>
		/// HoraInicio and HoraTermino are not filled by the JSON constructor and stay null unless
		/// set elsewhere.
		/// </summary>
		public string HoraInicio{get;set;}
		public string HoraTermino{get;set;}
}

	public class DefinicionHoraria
	{
		public DefinicionHoraria()
		{
		}

		public DefinicionHoraria(JToken json)
		{
			try{IdNivel = (int)json["idnivel"];}catch{}
			try{NumHora = (int)json["numhora"];}catch{}
			try{Desde = (string)json["desde"];}catch{}
			try{Hasta = (string)json["hasta"];}catch{}
			try{ConSabado = (int)json["consabado"];}catch{}
			try{TipoCiclos = (int)json["tipociclos"];}catch{}
			try{NumCiclos = (int)json["numciclos"];}catch{}
			try{Tipo = (int)json["tipo"];}catch{}
		}

		public int IdNivel{get;set;}
		public int NumHora{get;set;}
		public string Desde{get;set;}
		public string Hasta{get;set;}
		public int ConSabado{get;set;}
		public int TipoCiclos{get;set;}
		public int NumCiclos{get;set;}
		public int Tipo{get;set;}


	}
}
