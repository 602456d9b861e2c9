/*
 * Models a person authorized for an alumno as a SQLite row keyed by UuidAutorizado, filled from a
 * JSON object. The JSON constructor reads one snake_case key per property, each in its own try
 * block. If one cast fails, only that property keeps its default and the rest are still read.
 * RetirosDAO saves these rows with InsertOrReplace and filters them by Alumno.
 */
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;

namespace ZalvoTra
{
    public class AutorizadoTodo
    {
        /// <summary>
        /// InsertOrReplace matches rows on this key, so a repeated UuidAutorizado overwrites the
        /// earlier row.
        /// </summary>
        [PrimaryKey]
        public string UuidAutorizado { get; set; }
        public string NombreCompletoAutorizado { get; set; }
        public string NombresAutorizado { get; set; }
        public string PrimerApellidoAutorizado { get; set; }
        public string SegundoApellidoAutorizado { get; set; }
        public string Foto { get; set; }
        public string RelacionFamiliar { get; set; }
        public string Rut { get; set; }
        public string TelefonoAutorizado { get; set; }
        public string CorreoAutorizado { get; set; }
        public string DireccionAutorizado { get; set; }
        public bool Familiar { get; set; }
        public string ApoderadoAutoriza { get; set; }
        public string NombreApoderadoAutoriza { get; set; }
        public string Alumno { get; set; }
        /// <summary>
        /// Left out of the table, so it is never saved or loaded. The JSON constructor does not
        /// fill it either, so it stays null until code assigns it.
        /// </summary>
        [Ignore]
        public List<EstadoAutorizado> Estados { get; set; }
        public String UuidAutorizacion { get; set; }

        /// <summary>
        /// sqlite-net uses this parameterless constructor to build the objects it reads through
        /// Table&lt;AutorizadoTodo&gt;().
        /// </summary>
        public AutorizadoTodo() { }

        /*Recibe un objeto JSON y llena los datos correspondientes*/
        public AutorizadoTodo(JObject jObject)
        {
            try { UuidAutorizado = (string)jObject["uuid_autorizado"]; } catch (Exception e) { }
            try { NombreCompletoAutorizado = (string)jObject["nombre_completo_autorizado"]; } catch (Exception e) { }
            try { NombresAutorizado = (string)jObject["nombres_autorizado"]; } catch (Exception e) { }
            try { PrimerApellidoAutorizado = (string)jObject["primer_apellido_autorizado"]; } catch (Exception e) { }
            try { SegundoApellidoAutorizado = (string)jObject["segundo_apellido_autorizado"]; } catch (Exception e) { }
            try { Foto = (string)jObject["foto"]; } catch (Exception e) { }
            try { RelacionFamiliar = (string)jObject["relacion_familiar"]; } catch (Exception e) { }
            try { Rut = (string)jObject["rut"]; } catch (Exception e) { }
            try { TelefonoAutorizado = (string)jObject["telefono_autorizado"]; } catch (Exception e) { }
            try { CorreoAutorizado = (string)jObject["correo_autorizado"]; } catch (Exception e) { }
            try { DireccionAutorizado = (string)jObject["direccion_autorizado"]; } catch (Exception e) { }
            // A missing or non-boolean "familiar" makes the cast throw, and the empty catch leaves
            // Familiar false. If jObject itself is null, every indexer throws and the object keeps
            // all defaults.
            try { Familiar = (bool)jObject["familiar"]; } catch (Exception e) { }
            try { ApoderadoAutoriza = (string)jObject["apoderado_autoriza"]; } catch (Exception e) { }
            try { NombreApoderadoAutoriza = (string)jObject["nombre_apoderado_autoriza"]; } catch (Exception e) { }
            try { Alumno = (string)jObject["alumno"]; } catch (Exception e) { }
            try { UuidAutorizacion = (string)jObject["uuid_autorizacion"]; } catch (Exception e) { }
        }
    }
}
