/*
 * Turns the "estado" object of a server reply into an Accion that tells the caller three things:
 * which action to take, whether to go on reading the reply, and a message key or text.
 * ProcesarEstado reads the integer "codigo" and maps it case by case. A missing or unknown code
 * leaves the default Accion, which has id 0, Procesar true and an empty message. The
 * obsolete-version case is the only one with side effects: it stores a timestamp through
 * VariablesSesionController and uses SeDebeMostrar so that the warning appears at most once per 24
 * hours. The same integers serve as both status codes and action ids.
 */
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;
using ZalvoTra.AL;

namespace ZalvoTra
{
    public class ManejadorDeErrores
    {
        /// <summary>
        /// Status codes as sent in "codigo"; ProcesarEstado matches on these values, mostly through
        /// literal case labels rather than these names.
        /// </summary>
        public const int respuesta_exitosa = 0;
        public const int error_token_seguridad = 1;
        public const int error_parametros = 2;
        public const int error_bd = 3;
        public const int error_colegio_inactivo = 4;
        public const int error_colegio_no_publica = 5;
        public const int error_usuario_inactivo = 6;
        public const int error_version_inactiva = 7;
        public const int error_version_obsoleta = 8;
        public const int error_login = 9;
        public const int mail_no_valido = 10;
        /// <summary>
        /// Value 16 lies above every status code defined here (0 to 15), so an action id of "none"
        /// cannot be mistaken for a status code.
        /// </summary>
        public const int accion_ninguna = 16;
        /// <summary>
        /// Action ids reuse the numeric space of status codes, so 1 equals error_token_seguridad
        /// and 2 equals error_parametros; ProcesarEstado writes the literals 1 and 2 for these
        /// actions.
        /// </summary>
        public const int accion_cerrar_sesion = 1;
        public const int accion_mostrar_mensaje = 2;
        public const int accion_sesion_bloqueada = 17;
        public const int limiteEnHoras = 24;
        public const int error_mail_envio = 11;

        //Atributos nuevos añadidos para tratamiento API LOGINEXTERNO
        public const int login_google_ok = 12;
        /// <summary>
        /// Unlike the other codes, each of these four is copied through unchanged as the Accion's
        /// IdAccion, so callers can tell the external-login results apart.
        /// </summary>
        public const int login_google_fail = 13;
        public const int login_google_vacio = 14;
        public const int login_google_deshabilitado = 15;

        /// <summary>
        /// Enum values are action ids; casting one to int gives the value a caller compares against
        /// Accion.IdAccion.
        /// </summary>
        public enum Errores { INTERNET = accion_ninguna }

        public enum ErrorTypes { NoInternet = accion_mostrar_mensaje, AlerdadySynced = accion_ninguna }

        public static class AccionTipoGenerico
        {
            public const int GENERIC_ERROR = accion_ninguna;
        }

        /// <summary>
        /// Created on the first read of Instance and kept in this static field from then on.
        /// </summary>
        private static ManejadorDeErrores instance;

        private ManejadorDeErrores() { }

        public static ManejadorDeErrores Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ManejadorDeErrores();
                }
                return instance;
            }
        }

        /// <summary>
        /// Result of ProcesarEstado. SyncData reads "contenido" only when Procesar is true. Mensaje
        /// holds either a message key or, for a failed e-mail send, literal text.
        /// </summary>
        public class Accion
        {
            public int IdAccion;
            public bool Procesar;
            public string Mensaje;

            public const int SIN_INTERNET = accion_ninguna;
            public const int ERROR_INTERNO = accion_mostrar_mensaje;

            /// <summary>
            /// The default state means success: no action, keep processing, no message.
            /// </summary>
            public Accion()
            {
                IdAccion = 0;
                Procesar = true;
                Mensaje = "";
            }
            /// <summary>
            /// Unlike the int constructor, procesar defaults to false here.
            /// </summary>
            public Accion(ErrorTypes tipo, bool procesar = false) : this((int)tipo, procesar, "")
            {
            }
            public Accion(int IdAccion, bool Procesar = true, string Mensaje = "")
            {
                this.IdAccion = IdAccion;
                this.Procesar = Procesar;
                this.Mensaje = Mensaje;
            }
        }

        /// <summary>
        /// A null estado, or a "codigo" of 0 or any value not listed below, returns the default
        /// success Accion unchanged.
        /// </summary>
        public Accion ProcesarEstado(JObject estado)
        {
            Accion retorno = new Accion();

            if (estado != null)
            {
                // An absent or null "codigo" becomes 0 and is treated as success.
                int v = estado.Value<int?>("codigo") ?? default(int);
                switch (v)
                {
                    case 0:
                        break;

                    case 1:
                        retorno.IdAccion = 1;
                        retorno.Procesar = false;
                        retorno.Mensaje = "msj_error_token";
                        break;

                    // Parameter error: no action is shown, but Procesar keeps its default of true,
                    // so the caller still reads the content.
                    case 2:
                        retorno.IdAccion = accion_ninguna;
                        retorno.Mensaje = "";
                        break;

                    // Database error: also no action, but processing stops.
                    case 3:
                        retorno.IdAccion = accion_ninguna;
                        retorno.Procesar = false;
                        retorno.Mensaje = "";
                        break;

                    case 4:
                        retorno.IdAccion = 1;
                        retorno.Procesar = false;
                        retorno.Mensaje = "msj_schoolnet_desactivado";
                        break;

                    case 5:
                        retorno.IdAccion = 1;
                        retorno.Procesar = false;
                        retorno.Mensaje = "msj_el_colegio_no_publica";
                        break;

                    case 6:
                        retorno.IdAccion = 1;
                        retorno.Procesar = false;
                        retorno.Mensaje = "msj_usuario_inactivo";
                        break;

                    case 7:
                        retorno.IdAccion = 1;
                        retorno.Procesar = false;
                        retorno.Mensaje = "msj_version_activa";
                        break;

                    case 8:
                        // Obsolete version: the warning is shown again only once the stored time
                        // of the last warning is at least a full day old.
                        VariablesSesionController _vs = new VariablesSesionController();
                        string ultimaVez = _vs.GetString(_vs.ULTIMO_MSJ_APLICACION_OBSOLETA, "");

                        // An empty stored value means the warning has never been shown.
                        if (ultimaVez.CompareTo("") == 0 || SeDebeMostrar(ultimaVez))
                        {
                            retorno.IdAccion = 2;
                            retorno.Procesar = true;
                            retorno.Mensaje = "msj_version_obsoleta";

                            // The time is formatted with the es-CL culture because SeDebeMostrar
                            // parses it with that same culture; using another culture could change
                            // how the stored day and month are read back.
                            _vs.PutString(_vs.ULTIMO_MSJ_APLICACION_OBSOLETA, DateTime.Now.ToString(new CultureInfo("es-CL")));
                        }
                        else
                        {
                            retorno.IdAccion = ManejadorDeErrores.accion_ninguna;
                            retorno.Procesar = true;
                            retorno.Mensaje = "";
                        }
                        break;

                    case 9:
                        retorno.IdAccion = 1;
                        retorno.Procesar = false;
                        retorno.Mensaje = "msj_datos_sesion_incorrectos";
                        break;

                    case 10:
                        retorno.IdAccion = 2;
                        retorno.Procesar = false;
                        retorno.Mensaje = "msj_no_existe_usuario_asociado";
                        break;

                    // This is the only case whose Mensaje is user-facing text rather than a
                    // message key.
                    case ManejadorDeErrores.error_mail_envio:
                        retorno.IdAccion = 2;
                        retorno.Procesar = false;
                        retorno.Mensaje = "Error al enviar el e-mail, por favor intente más tarde";
                        break;

                    case ManejadorDeErrores.login_google_ok:
                        retorno.IdAccion = ManejadorDeErrores.login_google_ok;
                        retorno.Procesar = true;
                        retorno.Mensaje = "msj_login_google_ok";
                        break;

                    case ManejadorDeErrores.login_google_fail:
                        retorno.IdAccion = ManejadorDeErrores.login_google_fail;
                        retorno.Procesar = false;
                        retorno.Mensaje = "msj_login_google_fail";
                        break;

                    case ManejadorDeErrores.login_google_vacio:
                        retorno.IdAccion = ManejadorDeErrores.login_google_vacio;
                        retorno.Procesar = false;
                        retorno.Mensaje = "msj_login_google_vacio";
                        break;

                    case ManejadorDeErrores.login_google_deshabilitado:
                        retorno.IdAccion = ManejadorDeErrores.login_google_deshabilitado;
                        retorno.Procesar = false;
                        retorno.Mensaje = "msj_login_google_deshabilitado";
                        break;

                    default:
                        break;
                }
            }
            return retorno;
        }

        /// <summary>
        /// True when more than 24 hours (86,400,000 ms) have passed since ultimaVez. For example, a
        /// value stored at 10:00 one day and checked at 10:01 the next is 24h01m old, giving true;
        /// exactly 24h gives false. DateTime.Parse throws if the stored text does not parse in
        /// es-CL.
        /// </summary>
        private bool SeDebeMostrar(string ultimaVez)
        {
            int milliseconds = 1000 * 60 * 60 * 24; //limiteEnHoras//
            DateTime ult = DateTime.Parse(ultimaVez, new CultureInfo("es-CL"));
            TimeSpan diferencia = DateTime.Now - ult;
            return (diferencia.TotalMilliseconds > milliseconds);
        }
    }
}
