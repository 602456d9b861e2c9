/*
 * Maps JSON records for class plans, plan settings, subjects and calendars onto plain classes that
 * sqlite-net can store, each with a [PrimaryKey] property. Every class has an empty constructor
 * that leaves all properties at their defaults. Each class except ConfigPlanes also has a
 * constructor that takes a JObject. ConfigPlanes takes a JToken instead. These constructors copy
 * one key per property. Each copy sits in its own try/catch, so one missing or unconvertible key
 * leaves only that property at its default while the rest are still filled.
 */
using System;
using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalvoTra
{
    public class PlanesDeClase
    {
        /// <summary>
        /// Storage key, so a table of these holds at most one row per idplan.
        /// </summary>
        [PrimaryKey]
        public int idplan { get; set; }

        public int idasignatura { get; set; }
        public Nullable<DateTime> created_at { get; set; }
        public Nullable<DateTime> updated_at { get; set; }
        public string desde { get; set; }
        public string hasta { get; set; }
        public int horas { get; set; }
        public string actividades { get; set; }
        public string contenidos { get; set; }
        public string objetivos { get; set; }
        public string nota { get; set; }
        public string referencias { get; set; }
        public string tareas { get; set; }
        public string nombre { get; set; }
        public int idalumno { get; set; }
        public string nombreAsignatura { get; set; }
        public string nombreProfesor { get; set; }

        /// <summary>
        /// Assignments are independent; a failing cast on one key is swallowed and the remaining
        /// keys are still read.
        /// </summary>
        public PlanesDeClase(JObject oBasicos)
        {
            try { idplan = (int)oBasicos["idplan"]; } catch { }
            try { idasignatura = (int)oBasicos["idasignatura"]; } catch { }
            // Casting to DateTime? lets a JSON null become null instead of failing; updated_at
            // works the same way.
            try { created_at = (DateTime?)oBasicos["created_at"]; } catch { }
            try { updated_at = (DateTime?)oBasicos["updated_at"]; } catch { }
            try { desde = (string)oBasicos["desde"]; } catch { }
            try { hasta = (string)oBasicos["hasta"]; } catch { }
            try { horas = (int)oBasicos["horas"]; } catch { }
            try { actividades = (string)oBasicos["actividades"]; } catch { }
            try { contenidos = (string)oBasicos["contenidos"]; } catch { }
            try { objetivos = (string)oBasicos["objetivos"]; } catch { }
            try { nota = (string)oBasicos["nota"]; } catch { }
            try { referencias = (string)oBasicos["referencias"]; } catch { }
            try { tareas = (string)oBasicos["tareas"]; } catch { }
            try { nombre = (string)oBasicos["nombre"]; } catch { }
            try { idalumno = (int)oBasicos["idalumno"]; } catch { }
            // The JSON key names differ from the property names here: nombreAsignatura reads
            // "nombreinterno" and nombreProfesor reads "profesor".
            try { nombreAsignatura = (string)oBasicos["nombreinterno"]; } catch { }
            try { nombreProfesor = (string)oBasicos["profesor"]; } catch { }
        }

        /// <summary>
        /// Empty constructor, kept so rows can be built without a JSON object, leaving every
        /// property at its default.
        /// </summary>
        public PlanesDeClase()
        {
        }


    }


    /// <summary>
    /// Holds integer settings, one per JSON key, with Nivel as the storage key.
    /// </summary>
    public class ConfigPlanes
    {
        public ConfigPlanes()
        {
        }

        /// <summary>
        /// Takes a JToken, so any token indexable by string key works. Every field is cast to int,
        /// and a failed cast leaves that field at 0.
        /// </summary>
        public ConfigPlanes(JToken json)
        {
            try { Nivel = (int)json["planes_nivel"]; } catch { }
            try { Publicar = (int)json["planes_publicar"]; } catch { }
            try { solo_adjuntos_y_referencias = (int)json["solo_adjuntos_y_referencias"]; } catch { }
            try { plan_notaalumno = (int)json["plan_notaalumno"]; } catch { }
            try { plan_objetivos = (int)json["plan_objetivos"]; } catch { }
            try { plan_contenidos = (int)json["plan_contenidos"]; } catch { }
            try { plan_actividades = (int)json["plan_actividades"]; } catch { }
            try { plan_referencias = (int)json["plan_referencias"]; } catch { }
            try { plan_tareas = (int)json["plan_tareas"]; } catch { }
            try { plan_evaluacion = (int)json["plan_evaluacion"]; } catch { }
        }

        /// <summary>
        /// Nivel is read from "planes_nivel" and Publicar from "planes_publicar"; the other
        /// properties match their keys exactly.
        /// </summary>
        [PrimaryKey]
        public int Nivel { get; set; }
        public int Publicar { get; set; }
        public int solo_adjuntos_y_referencias { get; set; }
        public int plan_notaalumno { get; set; }
        public int plan_objetivos { get; set; }
        public int plan_contenidos { get; set; }
        public int plan_actividades { get; set; }
        public int plan_referencias { get; set; }
        public int plan_tareas { get; set; }
        public int plan_evaluacion { get; set; }
    }

    public class Asignatura_Planes
    {
        public Asignatura_Planes()
        {
        }

        /// <summary>
        /// Copies six subject fields whose JSON keys match the property names one to one.
        /// </summary>
        public Asignatura_Planes(JObject oBasicos)
        {
            try { idasig = (int)oBasicos["idasig"]; } catch { }
            try { nombreoficial = (string)oBasicos["nombreoficial"]; } catch { }
            try { nombreinterno = (string)oBasicos["nombreinterno"]; } catch { }
            try { idprofesor = (int)oBasicos["idprofesor"]; } catch { }
            try { numero = (int)oBasicos["numero"]; } catch { }
            try { nombrecompletoprof = (string)oBasicos["nombrecompletoprof"]; } catch { }
        }


        /// <summary>
        /// idasig is the storage key; if its cast fails it stays 0.
        /// </summary>
        [PrimaryKey]
        public int idasig { get; set; }
        public string nombreoficial { get; set; }
        public string nombreinterno { get; set; }
        public int idprofesor { get; set; }
        public string nombrecompletoprof { get; set; }
        public int numero { get; set; }
    }

    public class Calendario
    {
        public Calendario()
        {
        }

        /// <summary>
        /// Same per-key try/catch pattern as the other JSON constructors.
        /// </summary>
        public Calendario(JObject oBasicos)
        {
            try { idalumno = (int)oBasicos["idalumno"]; } catch { }
            try { idcolegio = (int)oBasicos["idcolegio"]; } catch { }
            try { rol = (string)oBasicos["rol"]; } catch { }
            try { idrelfam = (int)oBasicos["idrelfam"]; } catch { }
            try { idcalendario = (string)oBasicos["idcalendario"]; } catch { }
            // created_at is a non-nullable DateTime, so a missing or null value leaves
            // DateTime.MinValue rather than null.
            try { created_at = (DateTime)oBasicos["created_at"]; } catch { }
            try { idDisp = (string)oBasicos["idDisp"]; } catch { }
        }

        /// <summary>
        /// idalumno is the storage key, so a table holds one calendar row per idalumno.
        /// </summary>
        [PrimaryKey]
        public int idalumno { get; set; }
        public int idcolegio { get; set; }
        public string rol { get; set; }
        public int idrelfam { get; set; }
        public string idcalendario { get; set; }
        public DateTime created_at { get; set; }
        public string idDisp { get; set; }
    }

}
