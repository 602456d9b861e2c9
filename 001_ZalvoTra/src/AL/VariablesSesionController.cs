/*
 * Gives typed access to key–value session variables stored through VariablesSesionDAO. The public
 * string fields are the key names that callers pass in, e.g. vs.PutInt(vs.HAS_INTERNET, 1). The
 * getters turn the stored text back into int, long or string and fall back to a caller-given
 * default when the value is empty or does not parse. Every read and write goes through the vsDao
 * field that the constructor creates.
 */
using ZalvoTra.DAL;
using System;

namespace ZalvoTra.AL
{
    /// <summary>
    /// Key names are instance fields rather than constants, so a caller needs an instance even to
    /// name a key, and two fields with the same text address the same stored value.
    /// </summary>
    public class VariablesSesionController
    {
        /// <summary>
        /// Selected student id; CompanerosController reads it with default 0 and treats -1 and -2
        /// as a request for the first student.
        /// </summary>
        public string ID_ALUMNO = "id_alumno";
        public string ID_SECCION = "id_seccion";
        public string TIPO_USUARIO = "tipo_usuario";
        /// <summary>
        /// Set to 1 or 0 by CompanerosController.updateCompaneros on each refresh attempt,
        /// depending on connectivity.
        /// </summary>
        public string HAS_INTERNET = "has_internet";
        public string INDICE_HIJO = "indice_hijo";
        public string INDICE_ANOTACIONES = "indice_anotaciones";
        public string SIGNOS_EL = "signos_el";
        public string TOTAL_ALUMNOS = "total_alumnos"; //indica el total de alumnos dependientes del apoderado
        public string ID_ASIGNATURA = "id_asignatura"; //indica la id_asignatura que actualmente se está visualizando el detalle
        public string PERIODO = "periodo";
        public string NOTIFICACION_DETALLE = "notificacion_detalle";
        public string ULTIMO_MSJ_APLICACION_OBSOLETA = "ultimo_msj_aplicacion_obsoleta";
        public string NOTIFICACION_ORIGEN_APERTURA = "notificacion_origen_direccionamiento";
        public string HORASERVICIO = "horaservicio";
        public string RELOAD_MENU_FROM_SERVER = "RELOAD_MENU_FROM_SERVER";
        public string CONDUCTA_DETALLES = "conducta_detalles";
        public string CONDUCTA_TIPO = "conducta_tipo";
        public string CONDUCTA_ID_CONDUCTA = "conducta_id";

        public string INASISTENCIA_INDICE = "inasistencia_indice";
        public string INASISTENCIA_TIPO = "inasistencia_tipo";
        public string INASISTENCIA_HORA_DETALLE_IDASIGNATURA = "inasistencia_idasignatura";
        public string INASISTENCIA_HORA_DETALLE_FECHA = "inasistencia_fecha";

	    public string INASISTENCIA_PERIODO = "inasistencia_periodo";
	    public string INASISTENCIA_PERIODO_NOMBRE = "inasistencias_periodo_nombre";
        /// <summary>
        /// Its key text asistencia_atrasos does not share the inasistencia_ prefix of the
        /// neighbouring keys, so a lookup by that prefix will not include it.
        /// </summary>
        public string INASISTENCIA_TAB_SELECTED = "asistencia_atrasos";

        public string COMPANERO_ID = "companero_id";

        public string COMPANERO_SELECCION_PADRES = "companero_seleccion_padres";

        public string CALIFICACIONES_PERIODO = "calificaciones_periodo";
        public string CALIFICACIONES_TIPO_NOTA = "calificaciones_tipo_nota";
        public string CALIFICACIONES_DETALLE = "calificaciones_detalle";
        public string CALIFICACIONES_ASIGNATURA_SELECCIONADA = "calificaciones_asignatura_seleccionada";

        public string INFORMES_ID_EVENTO = "informes_id_evento";

        public string INFORMES_ID_PROFESOR = "informes_id_profesor";

        public string COMUNICACION_ID = "comunicacion_id";
        public string COMUNICACION_TIPO = "comunicacion_tipo";

        public string COMUNICACION_ID_NUEVA = "comunicacion_id_nueva";

        public string COMUNICACION_ID_ADJUNTO = "comunicacion_id_adjunto";
        public string COMUNICACION_ID_PERSONA = "comunicacion_id_persona";
        public string COMUNICACION_TIPO_PERSONA = "comunicacion_tipo_persona";

        public string COMUNICACION_URL_DESCARGA = "comunicacion_url_descarga";
        public string COMUNICACION_NOMBRE_ADJUNTO_COMUNICACION = "comunicacion_adjunto_nombre";

        public string COMUNICACION_URL_MARCAR_LEIDA = "comunicacion_url_marcar_leida";
        public string COMUNICACION_STATUS = "comunicacion_status";
        public string COMUNICACION_VAR_AUX = "comunicacion_var_aux";
        public string COMUNICACION_CONTADOR = "comunicacion_contador";
        public string COMUNICACION_REMITENTE = "comunicacion_remitente";
        public string COMUNICACION_ASUNTO = "comunicacion_asunto";
        public string COMUNICACION_FECHA = "comunicacion_fecha";
        public string COMUNICACION_CLIC = "comunicacion_clic";
        public string COMUNICACION_ORIGEN_APERTURA = "origen_direccionamiento"; //Indica el origen de apertura de una comunicacion y de la lista de comunicaciones. viene del centro de notificaciones
        public string COMUNICACION_ID_PUSH = "comunicacion_id_push"; // id de la comunicacion al momento de hacer click en la notificacion Push
        public string COMUNICACION_ID_ALUMNO = "comunicacion_id_alumno"; // id del alumno al momento de hacer click en la notificacion Push

        public string COMUNICACION_PUEDE_RESPONDER = "comunicacion_puede_responder";
        public string COMUNICACION_PUEDE_RESPONDER_CLOUD = "comunicacion_puede_responder_cloud";

        public string COMUNICACION_URL_CONTENIDO = "comunicacion_url_contenido";
        public string COMUNICACION_ENTRANTE = "comunicacion_entrante";
        public string COMUNICACION_ADJUNTOS = "adjuntosc";
        public string COMUNICACION_LEIDA = "leida";
        public string COMUNICACION_URL_COMUNICACION = "url_comunicacion";
        public string COMUNICACION_QUIEN_RESPONDE = "comunicacion_quien_responde";
        public string COMUNICACION_IDPERSONA_SELECCIONADA = "comunicacion_idPersona";
        /// <summary>
        /// Same key text as COMUNICACION_TIPO, so a write through either field overwrites the value
        /// read through the other.
        /// </summary>
        public string COMUNICACION_TIPO_SELECCIONADA = "comunicacion_tipo";
        public string COMUNICACION_RUTA = "comunicacion_ruta";
        public string COMUNICACION_NOMBRE = "comunicacion_nombre";
        public string COMUNICACION_REFRESH = "comunicacion_refresh";

        public string OBSERVACION_ID = "observacion_id";

        /// <summary>
        /// Acá se puede guardar el semestre o parcial dependiendo del tipo de colegio
        /// </summary>
        public string OBSERVACION_PERIODO = "observacion_periodo";
        /// <summary>
        /// Aquí se vasulizan los nombres de los semestres o parciales dependiendo del tipo de colegio
        /// </summary>
        public string OBSERVACION_PERIODO_NOMBRE = "observacion_periodo_nombre";

        public string OBSERVACION_TIPO = "observacion_tipo";
        public string OBSERVACION_NOMBRE_ASIGNATURA = "observacion_nombre_asignatura";


        public string OBSERVACION_PROFESOR_JEFE = "observacion_profesor_jefe";

        public string COBRANZA_COBRO_ID = "cobranza_cobro_id";
        public string COBRANZA_ACTUALIZA_PAGOS = "cobranza_actualiza_pagos";

        public string PUBLICACION_GENERAL = "publicacion_general";

        public string AGENDA_ID_ALUMNO = "agenda_id_alumno";
        public string AGENDA_ID_EVENTO = "agenda_id_evento";

        public string PLANES_ID_ALUMNO = "planes_id_alumno";
        public string PLANES_ID_PLAN = "planes_id_plan";
        public string PLANES_ID_ASIGNATURA = "planes_id_asignatura";
        public string PLANES_ADJUNTOS_ID_INTERNALFILE = "planes_adjuntos_id_internalfile";
        public string PLANES_ADJUNTOS_Y_REFERENCIAS = "planes_adjuntos_y_referencias"; // Informacion serializada que se ocupará en la vista de planes de estudio

        public string SALUD_ID_VISITA = "salud_id_visita";
        public string SALUD_ID_CONTROL = "salud_id_control";

        public string HORARIO_ID_ASIGNATURA = "horario_id_asignatura";

        public string LOGIN_CUENTA_SELECCIONADA = "login_cuenta_seleccionada";

        public string EXTRACURR_UUID_ACTIVIDAD = "extracurr_id_actividad";
	    public string EXT_NOMBRE_ESTADO = "ext_nom_act";

        public string MD_ASIGNATURA_ID = "md_asignatura_id";

        public string SC_ASIGNATURA_ID = "sc_asignatura_id";
        public string SC_FECHA = "sc_fecha";

        public string AE_UUID_ALUMNO = "ae_uuid_alumno";

        public string ULTIMO_DATO_ACTUALIZADO_USUARIO = "ultimo_msg_dato_actualizado";
        /*** Sincronizacion de Calendario ***/
        public string SINCRONIZACION_CALENDARIO_ACTIVA = "activo";
        public string SINCRONIZACION_CALENDARIO_DESACTIVADA = "desactivado";

        public string PERMISO_CALENDARIO_SIDEBAR = "";

        public string IDIOMA_SELECCIONADO = "configuracion_idioma";
        /*** Beneficios ***/
        public string BENEFICIO_ORIGEN = "beneficio_origen";
        public string CORRESPONDE_VALORAR = "false";

        /*** Malla Plan de Apoyo ***/
        public string MPA_ID_ASIGNATURA = "ID_ASIGNATURA";
        /// <summary>
        /// The MPA keys are upper-case and unprefixed, so the text ID_ASIGNATURA here differs from
        /// the id_asignatura stored under the ID_ASIGNATURA field above unless the store compares
        /// keys without regard to case.
        /// </summary>
        public string MPA_ID_PERIODO = "ID_PERIODO";
        public string MPA_ID_MAPA = "ID_MAPA";
        public string MPA_ID_SUB_MAPA = "ID_SUB_MAPA";
        public string CAMBIO_CUENTA = "cambio_cuenta";
        /// <summary>
        /// Nested enum; (int)CAMBIO_CUENTA_TYPE.DESDE_SIDEBAR is 1, which PutInt and GetInt can
        /// carry under CAMBIO_CUENTA.
        /// </summary>
        public enum CAMBIO_CUENTA_TYPE { DESDE_SIDEBAR = 1 }

        /*** Variables base de datos. ***/
        private VariablesSesionDAO vsDao;

        /// <summary>
        /// Creates the DAO used by every getter and setter below.
        /// </summary>
        public VariablesSesionController()
        {
            vsDao = new VariablesSesionDAO();
        }

        /// <summary>
        /// Returns the stored value as int. An empty string returns defValue directly, and anything
        /// Int32.Parse rejects also ends in defValue through the catch: "7" gives 7, while "abc" or
        /// "3000000000" (overflow) give defValue. The default of -1 applies only when the caller
        /// omits the argument.
        /// </summary>
        public int GetInt(string key, int defValue = -1)
        {
            string value = vsDao.Get(key);
            // Only the empty string is tested here; a null from the DAO reaches Int32.Parse, whose
            // ArgumentNullException is caught and also yields defValue.
            if (value == "")
                return defValue;
            try
            {
                return Int32.Parse(value);
            }
            catch (Exception)
            {
                return defValue;
            }
        }

        /// <summary>
        /// Long counterpart with no default parameter; null and empty are both tested before
        /// parsing, e.g. "-5" gives -5 and "1.5" gives defValue.
        /// </summary>
        public Int64 GetLong(string key, Int64 defValue)
        {
            string value = vsDao.Get(key);
            if (string.IsNullOrEmpty(value))
                return defValue;
            try
            {
                return Int64.Parse(value);
            }
            catch (Exception)
            {
                return defValue;
            }
        }

        /// <summary>
        /// An empty stored string is handled like a missing one, so the caller cannot tell the two
        /// cases apart from the result.
        /// </summary>
        public string GetString(string key, string defValue)
        {
            string value = vsDao.Get(key);
            if (string.IsNullOrEmpty(value))
                return defValue;
            return value;
        }

        /// <summary>
        /// Stores the decimal text of value and passes on the DAO's result; only SQLiteException is
        /// caught and mapped to 0, so other exceptions reach the caller.
        /// </summary>
        public int PutInt(string key, int value)
        {
            try
            {
                return vsDao.Put(key, value.ToString());
            }
            catch (SQLite.SQLiteException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Same as PutInt, except that an exception of any type is caught and turned into 0.
        /// </summary>
        public int PutLong(string key, long value)
        {
            try
            {
                return vsDao.Put(key, value.ToString());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// No exception handling: a DAO failure propagates to the caller, and the text is stored
        /// exactly as given, including an empty string.
        /// </summary>
        public int PutString(string key, string value)
        {
            return vsDao.Put(key, value);
        }

        /// <summary>
        /// Goes to the DAO's insert rather than its Put; how a key that already exists is treated
        /// is decided there.
        /// </summary>
        public int insert(string key, string value)
        {
            return vsDao.insert(key, value);
        }
    }
}
