/*
 * Keeps class-session records per student and subject in the shared SQLite database and answers
 * three lookups that narrow down in order: the subjects for a student, the dates for a subject,
 * then one session's details. SesionesDeClase rows are parsed from JSON.
 * ConfigVisualizacionSesionesDeClase holds a publish flag per level and can be parsed from two
 * JSON shapes. SesionesDeClaseDAO runs every query under the lock that came with the connection.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System.Collections.Generic;
using ZalvoTra.DAL;

namespace ZalvoTra
{
    public class SesionesDeClase
    {
        public SesionesDeClase()
        {
            
        }

        /// <summary>
        /// Each field is cast in its own try, so a missing or mistyped value leaves only that
        /// property at 0 or null.
        /// </summary>
        public SesionesDeClase(JToken json)
        {
            try { AsignaturaId = (int)json["id"]; } catch { }
            try { IdAlumno = (int)json["idalumno"]; } catch { }
            try { NombreOficial = (string)json["nombre_asignatura"]; } catch { }
            try { Fecha = (string)json["fecha"]; } catch { }
            try { Nombre = (string)json["nombre_profesor"]; } catch { }
            try { Horas = (int)json["horas"]; } catch { }
            try { Contenidos = (string)json["contenidos"]; } catch { }
            try { Actividades = (string)json["actividades"]; } catch { }
            try { Observaciones = (string)json["observaciones"]; } catch { }
        }

        /// <summary>
        /// No property is marked [PrimaryKey], so inserting the same session twice stores two rows.
        /// </summary>
        public int AsignaturaId { get; set; }
        public int IdAlumno { get; set; }
        public string NombreOficial { get; set; }
        public string Fecha { get; set; }
        public string Nombre { get; set; }
        public int Horas { get; set; }
        public string Contenidos { get; set; }
        public string Actividades { get; set; }
        public string Observaciones { get; set; }
    }

    public class ConfigVisualizacionSesionesDeClase
    {
        public ConfigVisualizacionSesionesDeClase()
        {
        }

        /// <summary>
        /// Reads the sdc_-prefixed keys; BuildSesionesDeClaseConfig fills the same properties from
        /// nivel and sesiones_publicar instead.
        /// </summary>
        public ConfigVisualizacionSesionesDeClase(JToken json)
        {
            try { Nivel = (int)json["sdc_nivel"]; } catch { }
            try { Publicar = (int)json["sdc_publicar"]; } catch { }
        }

        public static ConfigVisualizacionSesionesDeClase BuildSesionesDeClaseConfig(JToken json)
        {
            ConfigVisualizacionSesionesDeClase config = new ConfigVisualizacionSesionesDeClase();
            try { config.Nivel = (int)json["nivel"]; } catch { }
            try { config.Publicar = (int)json["sesiones_publicar"]; } catch { }
            return config;
        }

        /// <summary>
        /// Nivel is the key, so InsertConfig's InsertOrReplace keeps a single publish setting per
        /// level.
        /// </summary>
        [PrimaryKey]
        public int Nivel { get; set; }
        public int Publicar { get; set; }
    }

    public class SesionesDeClaseDAO
    {
        SQLiteConnection dbConn;
        private object locker;

        public SesionesDeClaseDAO()
        {
            SNMobileDatabase dbCon = SNMobileDatabase.getInstance(1);
            this.dbConn = dbCon.getConnection();
            locker = dbCon.getLocker();
        }

        public int insertSesionesDeClase(SesionesDeClase item)
        {
            lock (locker)
            {
                return dbConn.Insert(item);
            }
        }

        public List<SesionesDeClase> GetAsignaturas(int idAlumno)
        {
            lock (locker)
            {
                // GROUP BY on id and name returns one row per subject however many sessions it
                // has; only AsignaturaId and NombreOficial are filled, and the other properties
                // keep their defaults.
                var query = "SELECT sdc.AsignaturaId, sdc.NombreOficial FROM SesionesDeClase sdc WHERE IdAlumno = ? GROUP BY sdc.AsignaturaId, sdc.NombreOficial ORDER BY sdc.NombreOficial ASC";
                return dbConn.Query<SesionesDeClase>(query, idAlumno).ToList();
            }
        }

        public List<SesionesDeClase> GetFechas(int asignaturaID)
        {
            lock (locker)
            {
                // Only Fecha is selected, so the returned objects carry nothing else. Fecha is
                // text, so DESC orders by string comparison. The filter is by subject alone, not
                // by student.
                var query = "SELECT sdc.Fecha FROM SesionesDeClase sdc WHERE AsignaturaId = ? ORDER BY sdc.Fecha DESC";
                return dbConn.Query<SesionesDeClase>(query, asignaturaID).ToList();
            }
        }

        public SesionesDeClase GetDatos(int asignaturaID, string fecha)
        {
            lock (locker)
            {
                // Matches the date string exactly as GetFechas returned it; gives the first match,
                // or null when there is none.
                var item = from i in dbConn.Table<SesionesDeClase>() where (i.AsignaturaId == asignaturaID) && (i.Fecha == fecha) select i;
                return item.FirstOrDefault();   
            }

        }

        public bool DeleteSesionesDeClase()
        {
            lock (locker)
            {
                // Removes every student's sessions; false only means the table was already empty.
                if (dbConn.DeleteAll<SesionesDeClase>() > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        //CONFIG
        public int InsertConfig(ConfigVisualizacionSesionesDeClase item)
        {
            lock (locker)
            {
                return dbConn.InsertOrReplace(item);
            }
        }

        public List<ConfigVisualizacionSesionesDeClase> GetConfigs()
        {
            lock (locker)
            {
                return dbConn.Table<ConfigVisualizacionSesionesDeClase>().ToList();
            }
        }

        public ConfigVisualizacionSesionesDeClase GetConfig(int nivel)
        {
            lock (locker)
            {
                var list = from i in dbConn.Table<ConfigVisualizacionSesionesDeClase>() where i.Nivel == nivel select i;
                return list.FirstOrDefault();
            }
        }

        public bool DeleteAllConfigs()
        {
            lock (locker)
            {
                if (dbConn.DeleteAll<ConfigVisualizacionSesionesDeClase>() > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
