/*
 * Holds one section record as an SQLite row keyed by Id. It can be built from defaults, from an
 * id, name and order, or from a server JSON token merged with a locally stored copy. In the JSON
 * path Posicion and Mostrar always come from the local copy, and NombreFantasia and IsNew come
 * from the JSON only when fromMenu is true. Equals compares every stored field, and EqualsToRender
 * compares only four of them.
 */
using System;
using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalvoTra
{
    public class Seccion
    {        
        [PrimaryKey]
        public int Id { get; set; }
        public string Nombre { get; set; } = "";
        public string NombreFantasia { get; set; } = "";
        /// <summary>
        /// The default of 12 never survives construction, because all three constructors assign
        /// FrecuenciaMaximaDeActualizacion, using -1 on their fallback paths.
        /// </summary>
        public int FrecuenciaMaximaDeActualizacion { get; set; } = 12;
        public bool Mostrar { get; set; }
        public int Orden { get; set; } = -1;
        public int Posicion { get; set; } = -1;
        public bool Novedades { get; set; }
        public DateTime? FechaActualizacion { get; set; }
        public bool IsNew { get; set; }

        public Seccion()
        {
            // Parameterless instances get -1 for Id, Posicion, Orden and the update frequency,
            // NombreFantasia keeps its "" initializer and IsNew stays false.
            this.Id = -1;
            this.Nombre = "";
            this.Posicion = -1;
            this.FrecuenciaMaximaDeActualizacion = -1;
            this.Mostrar = false;
            this.Novedades = false;
            this.FechaActualizacion = null;
            this.Posicion = -1;
            this.Orden = -1;
        }

        public Seccion(int id, string nombre, int orden)
        {
            this.Id = id;
            this.Nombre = nombre;
            // This constructor starts Posicion at 0, unlike the -1 left by the other two.
            this.Posicion = 0;
            this.FrecuenciaMaximaDeActualizacion = -1;
            this.Mostrar = false;
            this.Novedades = false;
            this.FechaActualizacion = null;
            this.Orden = orden;            

        }
        /// <summary>
        /// localSection may be null, in which case Posicion keeps -1, Mostrar stays false and, when
        /// fromMenu is false, NombreFantasia stays "" and IsNew stays false.
        /// </summary>
        public Seccion(JToken json, Seccion localSection, bool fromMenu)
        {

            // Each numeric or boolean key is cast inside its own try, so a missing or
            // non-convertible value falls back to -1 or false without stopping the rest of the
            // parse.
            try
            {
                this.Id = (int)json["id"];
            }
            catch
            {
                this.Id = -1;
            }
            this.Nombre = (string)json["nombre"] ?? "";
            try
            {
                this.FrecuenciaMaximaDeActualizacion = (int)json["frecuencia_maxima_de_actualizacion"];
            }
            catch
            {
                this.FrecuenciaMaximaDeActualizacion = -1;

            }
            try
            {
                // The JSON key "posicion" fills Orden, not Posicion; Posicion only ever comes from
                // localSection.
                this.Orden = (int)json["posicion"];
            }
            catch
            {
                this.Orden = -1;
            }
            
            try
            {
                this.Novedades = (bool)json["novedades"];
            }
            catch
            {
                this.Novedades = false;
            }
            // This cast is not inside a try: a missing key gives a null date, but a conversion
            // failure propagates out of the constructor.
            this.FechaActualizacion = (DateTime?)json["fecha_actualizacion"];

            if (fromMenu)
            {

                this.NombreFantasia = (string)json["nombreFantasia"] ?? "";
                try
                {
                    // IsNew becomes true only when is_new equals 1, and any other number gives
                    // false; a missing or non-numeric value is caught and leaves IsNew at its
                    // default false.
                    this.IsNew = ((int)json.SelectToken("is_new") == 1);
                }
                catch
                {

                }
            }
            else
            {
                // Without fresh JSON values, the fantasy name and the new flag are carried over
                // from the stored copy whenever one is given.
                if (localSection != null)
                {
                    this.NombreFantasia = localSection.NombreFantasia;
                    this.IsNew = localSection.IsNew;
                }

            }

            if (localSection != null)
            {
                this.Posicion = localSection.Posicion;
                this.Mostrar = localSection.Mostrar;
            }
        }


        /// <summary>
        /// Compares all ten properties, including the local-only Posicion and Mostrar and the
        /// nullable date.
        /// </summary>
        public override bool Equals(object obj)
        {
            Seccion that = obj as Seccion;
            if (that == null)
                return false;

            return this.Id == that.Id &&
                    this.Nombre == that.Nombre &&
                    this.NombreFantasia == that.NombreFantasia &&
                    this.FrecuenciaMaximaDeActualizacion == that.FrecuenciaMaximaDeActualizacion &&
                    this.Mostrar == that.Mostrar &&
                    this.Orden == that.Orden &&
                    this.Novedades == that.Novedades &&
                    this.FechaActualizacion == that.FechaActualizacion &&
                    this.Posicion == that.Posicion &&
                    this.IsNew == that.IsNew;
        }

        /// <summary>
        /// Only Nombre, NombreFantasia, Novedades and IsNew count here, so two sections that differ
        /// only in Id, Orden, Posicion, Mostrar, update frequency or date still compare as equal.
        /// </summary>
        public bool EqualsToRender(object obj)
        {

            Seccion that = obj as Seccion;
            if (that == null)
                return false;

            return this.Nombre == that.Nombre &&
                    this.NombreFantasia == that.NombreFantasia &&
                    this.Novedades == that.Novedades &&
                    this.IsNew == that.IsNew;
        }
    }
}
