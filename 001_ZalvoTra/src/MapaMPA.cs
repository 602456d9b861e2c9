/*
 * Represents one node of a learning map as a SQLite row keyed by Id, linked to its parent through
 * Padre and to a student through IdAlumno. The JSON constructor fills every column except
 * IdAlumno, each inside its own try block. A missing or unconvertible value therefore leaves that
 * property at 0 or null without stopping the rest.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalvoTra
{
	public class MapaMPA
	{
		[PrimaryKey]
		public int Id { get; set; }
		public string Enunciado { get; set; }
		public int Orden { get; set; }
		public int Tipo { get; set; }
		/// <summary>
		/// Holds the Id of the parent row; MapaMPADao.GetMapaByPadre selects children by this
		/// value.
		/// </summary>
		public int Padre { get; set; }

		public int TipoPadre { get; set; }

		public string Indicador { get; set; }
		public string Eval { get; set; }

		public string Observacion { get; set; }


		public string FechaAprobacion { get; set; }


		public int Nivel { get; set; }

        public string IdAlumno { get; set; }

        /// <summary>
        /// Ignore keeps this list out of the table. The constructor does not fill it, and children
        /// are found by querying rows whose Padre equals this Id.
        /// </summary>
        [Ignore]
		public List<MapaMPA> Aprendizajes { get; set; }

        public MapaMPA()
		{   
		}

		public MapaMPA(JObject jObject)
		{
			

            try
            {
                Id = (int)jObject["id"];

            }
            catch(Exception)
            { }

            try
            {
                Enunciado = (string)jObject["enunciado"];
            }
            catch(Exception)
            { }

            try
            {
                Orden = (int)jObject["orden"];
            }
            catch(Exception)
            { }

            try
            {
                Tipo = (int)jObject["tipo"];
            }
            catch(Exception)
            { }

            try
            {
                Padre = (int)jObject["padre"];
            }
            catch(Exception)
            { }

            try
            {
                TipoPadre = (int)jObject["tipo_padre"];
            }
            catch(Exception)
            { }

            try
            {
                Indicador = (string)jObject["indicador"];
            }
            catch(Exception)
            { }

            try
            {
                Eval = (string)jObject["eval"];
            }
            catch(Exception)
            { }

            try
            {
                Observacion = (string)jObject["observacion"];
            }
            catch(Exception)
            { }

            try
            {

                FechaAprobacion = (string)jObject["fechaaprobacion"];
            }
            catch(Exception)
            { }

            try
            {
                Nivel = (int)jObject["nivel"];
            }
            catch(Exception)
            { }
        }
    }
}
