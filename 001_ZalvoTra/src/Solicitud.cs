/*
 * Defines four SQLite row types: Solicitud, PersonaAutorizada, Autorizado and EstadoAutorizado.
 * Each JSON constructor copies snake_case keys one per try block, so a bad or missing value leaves
 * only that property at its default. The link columns UuidSolicitud and UuidAutorizacion are not
 * read from JSON, and the [Ignore] lists are not stored. Callers must therefore set the link
 * columns themselves before RetirosDAO saves rows or queries by them.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalvoTra.DAL;

namespace ZalvoTra
{
    public class Solicitud
    {
        /// <summary>
        /// Keyed by Uuid, so InsertOrReplace overwrites an earlier Solicitud that has the same id.
        /// </summary>
        [PrimaryKey]
        public String Uuid { get; set; }
        public String UuidEstudiante { get; set; }
        public string NombreEstudiante { get; set; }
        public string Nombres { get; set; }
        public String Apellido1 { get; set; }
        public String Apellido2 { get; set; }
        public String Curso { get; set; }
        /// <summary>
        /// Fecha, HoraRetiro and HoraIngreso keep the JSON text as given; nothing here parses them
        /// as dates or times.
        /// </summary>
        public string Fecha { get; set; }
        public String NombreEvento { get; set; }
        public String Motivo { get; set; }
        public String UuidMotivo { get; set; }
        public String Descripcion { get; set; }
        public bool Retorno { get; set; }
        public string HoraRetiro { get; set; }
        public string HoraIngreso { get; set; }
        public String Observaciones { get; set; }
        public String UuidEstado { get; set; }
        public String Estado { get; set; }
        public String Comentario { get; set; }
        public bool RetiroMasivo { get; set; }
        /// <summary>
        /// Not table columns: PersonasAutorizadas and Adjuntos are neither saved nor set by the
        /// JSON constructor. They stay null until filled, for example from
        /// getAllSolicitudesPersonaAutorizadaPorAlumno using this Uuid.
        /// </summary>
        [Ignore]
        public List<PersonaAutorizada> PersonasAutorizadas { get; set; }
        [Ignore]
        public List<Adjunto> Adjuntos { get; set; }

        public Solicitud() {}

        /*Recibe un objeto JSON y llena los datos correspondientes*/

        
        public Solicitud(JObject jObject) {
            try { Uuid = (string) jObject["uuid"]; } catch (Exception e) {}
            try { UuidEstudiante = (string) jObject["uuid_estudiante"]; } catch (Exception e) {}
            try { NombreEstudiante = (string) jObject["nombre_estudiante"]; } catch (Exception e) {}
            try { Nombres = (string) jObject["nombres"]; } catch (Exception e) {}
            try { Apellido1 = (string) jObject["apellido1"]; } catch (Exception e) {}
            try { Apellido2 = (string) jObject["apellido2"]; } catch (Exception e) {}
            try { Curso = (string) jObject["curso"]; } catch (Exception e) {}
            try { Fecha = (string) jObject["fecha"]; } catch (Exception e) {}
            try { NombreEvento = (string) jObject["nombre_evento"]; } catch (Exception e) {}
            try { Motivo = (string) jObject["motivo"]; } catch (Exception e) {}
            try { UuidMotivo = (string) jObject["uuid_motivo"]; } catch (Exception e) {}
            try { Descripcion = (string) jObject["descripcion"]; } catch (Exception e) {}
            // Example: for {"uuid":"a"}, Uuid becomes "a" and the string fields stay null. The
            // bool casts on the missing "retorno" and "retiro_masivo" throw, so both stay false.
            try { Retorno = (bool) jObject["retorno"]; } catch (Exception e) {}
            try { HoraRetiro = (string) jObject["hora_retiro"]; } catch (Exception e) {}
            try { HoraIngreso = (string) jObject["hora_ingreso"]; } catch (Exception e) {}
            try { Observaciones = (string) jObject["observaciones"]; } catch (Exception e) {}
            try { UuidEstado = (string) jObject["uuid_estado"]; } catch (Exception e) {}
            try { Estado = (string) jObject["estado"]; } catch (Exception e) {}
            try { Comentario = (string) jObject["comentario"]; } catch (Exception e) {}
            try { RetiroMasivo = (bool) jObject["retiro_masivo"]; } catch (Exception e) {}
        }
    }

    public class PersonaAutorizada
    {
        /// <summary>
        /// Not set from JSON; the caller fills it with the owning Solicitud's Uuid, which
        /// RetirosDAO uses to find the persons of a request.
        /// </summary>
        public String UuidSolicitud { get; set; }
        public String Uuid { get; set; }
        public String Id { get; set; }
        public String Nombre { get; set; }
        public String Relacion { get; set; }
        public String Foto { get; set; }

        public PersonaAutorizada() {}

        /*Recibe un objeto JSON y llena los datos correspondientes*/
        public PersonaAutorizada(JObject jObject)
        {
            // Reads "uuid" and "id" into separate properties; neither is marked as a key.
            try { Uuid = (String) jObject["uuid"]; } catch (Exception e) { }
            try { Id = (String) jObject["id"]; } catch (Exception e) { }
            try { Nombre = (String) jObject["nombre"]; } catch (Exception e) { }
            try { Relacion = (String) jObject["relacion"]; } catch (Exception e) { }
            try { Foto = (String) jObject["foto"]; } catch (Exception e) { }
        }
    }

    public class Autorizado
    {
        [PrimaryKey]
        public string UuidAutorizado { get; set; }
        public string NombresAutorizado { get; set; }
        public string RelacionFamiliar { get; set; }
        public string Rut { get; set; }
        public bool Familiar { get; set; }
        public string ApoderadoAutoriza { get; set; }
        public string Alumno { get; set; }

        public Autorizado() {}

        /// <summary>
        /// Sets only the name; UuidAutorizado stays null.
        /// </summary>
        public Autorizado(String nombresAutorizado) {
            NombresAutorizado = nombresAutorizado;
        }
        /*Recibe un objeto JSON y llena los datos correspondientes*/
        public Autorizado(JObject jObject)
        {
            try { UuidAutorizado = (string)jObject["uuid_autorizado"]; } catch (Exception e) { }
            // The JSON key here is "nombre_autorizado", not the "nombres_autorizado" that
            // AutorizadoTodo reads.
            try { NombresAutorizado = (string)jObject["nombre_autorizado"]; } catch (Exception e) { }
            try { RelacionFamiliar = (string)jObject["relacion_familiar"]; } catch (Exception e) { }
            try { Rut = (string)jObject["rut"]; } catch (Exception e) { }
            try { Familiar = (bool)jObject["familiar"]; } catch (Exception e) { }
            try { ApoderadoAutoriza = (string)jObject["apoderado_autoriza"]; } catch (Exception e) { }
            try { Alumno = (string)jObject["alumno"]; } catch (Exception e) { }
        }

        /// <summary>
        /// The text form is the name, or null when unset.
        /// </summary>
        public override string ToString()
        {
            return NombresAutorizado;
        }
    }

    public class EstadoAutorizado
    {
        /// <summary>
        /// Not filled by the JSON constructor; RetirosDAO finds estados by matching this value, so
        /// it must be set before insertion.
        /// </summary>
        public String UuidAutorizacion { get; set; }
        public String Uuid { get; set; }
        public String Estado { get; set; }

        public EstadoAutorizado() {}

        /*Recibe un objeto JSON y llena los datos correspondientes*/
        public EstadoAutorizado(JObject jObject)
        {
            try { Uuid = (String) jObject["uuid"]; } catch (Exception e) { }
            try { Estado = (String) jObject["estado"]; } catch (Exception e) { }
        }
    }

}
