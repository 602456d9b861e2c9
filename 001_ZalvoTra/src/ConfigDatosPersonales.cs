/*
 * Keeps per-level switches for which personal-data sections are shown, plus one school-wide cloud
 * settings record, each with a small DAO over the SQLite connection. Both settings types are built
 * from server JSON by constructors that read each field in its own try block and fall back to a
 * default on any failure. The DAOs take the connection and lock object from the database instance
 * and run every query inside that lock, so threads sharing that lock object wait their turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SQLite;
using ZalvoTra.DAL;

namespace ZalvoTra {
    public class ConfigVisualizacionDatosPersonales {
        public const string JSON_CONTACTOS_URGENCIA_ACTIVO = "contactosurgencia_activo";

        public ConfigVisualizacionDatosPersonales() { }
        /// <summary>
        /// Nivel is the primary key, and a token without a readable level becomes 999. Two such
        /// tokens saved in turn share key 999, so InsertOrReplace keeps only the second.
        /// </summary>
        public ConfigVisualizacionDatosPersonales(JToken json) {
            try {
                this.Nivel = (int)json["nivel"];
            } catch {
                this.Nivel = 999;
            }
            try {
                this.Publicar = (int)json["datospersonales_publicar"];
            } catch {
                this.Publicar = 0;
            }
			//activos
            try {
                // Each section switch defaults to false, so a token lacking that key leaves the
                // switch off.
                this.SaludActivo = (bool)json["salud_activo"];
            } catch {
                this.SaludActivo = false;
            }
            try {
                this.VacunasActivo = (bool)json["vacunas_activo"];
            } catch {
                this.VacunasActivo = false;
            }
            try {
                this.EnfermedadesActivo = (bool)json["enfermedades_activo"];
            } catch {
                this.EnfermedadesActivo = false;
            }
            try {
                this.AlergiasActivo = (bool)json["alergias_activo"];
            } catch {
                this.AlergiasActivo = false;
            }
            try {
                this.ContactosUrgenciaActivo = (bool)json[JSON_CONTACTOS_URGENCIA_ACTIVO];
            } catch {
                this.ContactosUrgenciaActivo = false;
            }
            try {
                this.TratamientosActivo = (bool)json["tratamientos_activo"];
            } catch {
                this.TratamientosActivo = false;
            }
        }

        [PrimaryKey]
        public int Nivel { get; set; }
        public int Publicar { get; set; }
        public bool SaludActivo { get; set; }
        public bool VacunasActivo { get; set; }
        public bool EnfermedadesActivo { get; set; }
        public bool AlergiasActivo { get; set; }
        public bool ContactosUrgenciaActivo { get; set; }
        public bool TratamientosActivo { get; set; }
    }

    public class ConfigDatosPersonalesDAO {

        private SQLiteConnection conn;
        private object locker;

        public ConfigDatosPersonalesDAO() {
            var database = SNMobileDatabase.getInstance();
            this.conn = database.getConnection();
            this.locker = database.getLocker();
        }

        /// <summary>
        /// Returns every stored level; an empty table gives an empty list.
        /// </summary>
        public List<ConfigVisualizacionDatosPersonales> get() {
            lock (locker) {
                return conn.Table<ConfigVisualizacionDatosPersonales>().ToList();
            }
        }
        /// <summary>
        /// Returns null when no row has that level, so callers must check before reading the
        /// switches.
        /// </summary>
        public ConfigVisualizacionDatosPersonales GetConfig(int nivel) {
            lock (locker) {
                return conn.Table<ConfigVisualizacionDatosPersonales>().Where(i => i.Nivel == nivel).FirstOrDefault();
            }
        }
        /// <summary>
        /// Returns the row count from InsertOrReplace; a row with the same Nivel is replaced rather
        /// than duplicated.
        /// </summary>
        public int insert(ConfigVisualizacionDatosPersonales item) {
            lock (locker) {
                return conn.InsertOrReplace(item);
            }
        }
        /// <summary>
        /// Returns true only if at least one row was removed, so clearing an already empty table
        /// returns false.
        /// </summary>
        public Boolean deleteAll() {
            lock (locker) {
                if (conn.DeleteAll<ConfigVisualizacionDatosPersonales>() > 0) {
                    return true;
                } else {
                    return false;
                }
            }
        }
    }



    /// <summary>
    /// Has no primary key attribute. The parameterless constructor is the all-off default that the
    /// DAO hands back when the table is empty.
    /// </summary>
    public class ConfigSchoolNetCloud {

        public bool PermitePagoParcialAccountTrack { get; set; }
        public bool ActividadesEscolaresHabilitado { get; set; }
		public int ActividadesEscolaresVersion { get; set; }
		public bool PermitePagoParcialAvisos { get; set; }

        public ConfigSchoolNetCloud() {
            this.PermitePagoParcialAccountTrack = false;
            this.ActividadesEscolaresHabilitado = false;
            this.ActividadesEscolaresVersion = 0;
            this.PermitePagoParcialAvisos = false;
        }

        /// <summary>
        /// Each section is fetched once and cast to JObject outside the try blocks. A missing
        /// section gives null, and calling SelectToken on it throws inside the try, so the flag
        /// stays false or the version stays 0.
        /// </summary>
        public ConfigSchoolNetCloud(JObject json) {
            var accountTrack = (JObject)json.GetValue("accountTrack");
            try {
                this.PermitePagoParcialAccountTrack = (bool)accountTrack.SelectToken("permite_pago_parcial");
            } catch {
                this.PermitePagoParcialAccountTrack = false;
            }

            var actividadesEscolares = (JObject)json.GetValue("actividadesEscolares");
            try {
                this.ActividadesEscolaresHabilitado = (bool)actividadesEscolares.SelectToken("habilitado");
            } catch {
                this.ActividadesEscolaresHabilitado = false;
            }
            try {
                this.ActividadesEscolaresVersion = (int)actividadesEscolares.SelectToken("version");
            } catch {
                this.ActividadesEscolaresVersion = 0;
            }

            var avisos = (JObject)json.GetValue("accountTrack");
            try {
			    this.PermitePagoParcialAvisos = (bool)avisos.SelectToken("permite_pago_parcial");
            } catch {
                this.PermitePagoParcialAvisos = false;
            }
        }
    }

    public class ConfigSchoolNetCloudDAO {
        private SQLiteConnection conn;
        private object locker;

        public ConfigSchoolNetCloudDAO() {
            var database = SNMobileDatabase.getInstance();
            this.conn = database.getConnection();
            this.locker = database.getLocker();
        }

        /// <summary>
        /// Reads the first stored row. With none, it returns a fresh default object instead of
        /// null, so callers can read the flags without a null check.
        /// </summary>
        public ConfigSchoolNetCloud get() {
            lock (locker) {
                var config = conn.Table<ConfigSchoolNetCloud>().FirstOrDefault();
                if (config == null) {
                    return new ConfigSchoolNetCloud();
                }

                return config;
            }
        }
        /// <summary>
        /// The count is taken inside the lock and compared after it; true means InsertOrReplace
        /// wrote a row.
        /// </summary>
        public Boolean insert(ConfigSchoolNetCloud item) {
            var res = 0;
            lock (locker) {
                res = conn.InsertOrReplace(item);
            }
            return res > 0;
        }
        /// <summary>
        /// True only when at least one row was deleted.
        /// </summary>
        public Boolean delete() {
            lock (locker) {
                return conn.DeleteAll<ConfigSchoolNetCloud>() > 0;
            }
        }
    }
}
