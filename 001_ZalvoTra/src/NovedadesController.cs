/*
 * Fetches news items from the server for the session user, stores them through NotificacionDao and
 * turns stored items into display text. SyncNovedades and SyncNotificaciones send the same request
 * and differ only in which processor writes the reply: ProcesaNovedades rebuilds the Novedad
 * store, while ProcesaNotificaciones upserts Notificacion records. updateConfigNovedades
 * separately replaces the stored visibility settings and passes any sections on to
 * SeccionesController. The static builders GetNotificacionParaUI and GetNotificacionParaCategorias
 * read each item's category and datos fields and look up student names locally. The session user
 * and IUtils are captured once in the constructor, so a controller created before login keeps
 * returning false from the sync methods.
 */
using ZalvoTra.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Realms;
using Plugin.Connectivity;
using ZalvoTra.AL;
using ZalvoTra.NL;
using System.Globalization;
using Humanizer;


namespace ZalvoTra
{
    public class NovedadesController
    {
        /// <summary>
        /// Connection object used for every server request this controller makes.
        /// </summary>
        private Connection2 conn;
        /// <summary>
        /// Shared by the sync, processing and query methods, and assigned only in the constructor.
        /// </summary>
        private NotificacionDao notificacionDao;
        private VariablesSesionController vs;
        /// <summary>
        /// Assigned a fresh NotificacionDao each time updateConfigNovedades reaches its store step;
        /// null until then.
        /// </summary>
        private NotificacionDao novedadesDao;
        ConfigVisualizacionNovedades configNovedades;
        IUtils utils;
        /// <summary>
        /// Session user read once at construction; a later login or logout does not change this
        /// field.
        /// </summary>
        private Usuario user;

        public NovedadesController()
        {
            conn = new Connection2();
            notificacionDao = new NotificacionDao();
            user = LoginController.Instance.getSession();
            // The lifetime scope is disposed right after resolving, but the resolved IUtils
            // reference is kept in the field and used after the scope ends.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                utils = scope.Resolve<IUtils>();
            }
        }

        /// <summary>
        /// Returns true only when a user was captured, forceSync is true, the device reports a
        /// connection and the server returns a non-null reply; in every other case it returns
        /// false, and only a null reply is reached after contacting the server.
        /// </summary>
        public async Task<bool> SyncNovedades(bool forceSync, bool desdeNotificacion = false)
        {
            if (user == null)
            {
                return false;
            }
            else if (forceSync && CrossConnectivity.Current.IsConnected)
            {
                // Request parameters handed to GetFromAPIAsync; every value is a string, so the
                // numeric ids are converted with ToString.
                Dictionary<string, string> dictionary = new Dictionary<string, string>();

                notificacionDao.GetLastSync();
                string rol = user.Rol;
                int idintranet = user.IdIntranetColegio;
                int tipo = user.Tipo;
                int idpersona = user.GetIdPersona();
                string deviceid = utils.GetDeviceToken();

                dictionary.Add("last_sync", "1970-12-12 21:54:53.886");
                dictionary.Add("rol", rol);
                dictionary.Add("idintranet", idintranet.ToString());
                dictionary.Add("tipo", tipo.ToString());
                dictionary.Add("idpersona", idpersona.ToString());
                dictionary.Add("deviceid", deviceid);

                string codigoPais = user.CodigoPais;
                // The token array is built from role, country code and person id, the same three
                // inputs used for it in every request of this class.
                JArray token = utils.getGenericToken(rol, codigoPais, idpersona.ToString());

                // desdeNotificacion picks the push-specific URL and is also passed on, to be
                // stored on each item as PendienteDeNotificar.
                string u = desdeNotificacion ? Connection2.novedades_desde_push_url : Connection2.novedades_url;
                var jresult = await conn.GetFromAPIAsync(dictionary, u, token);
                

                if (jresult != null)
                {
                    JObject jgroup = (JObject)jresult;

                    ProcesaNovedades(jgroup, desdeNotificacion);

                    // True means the reply was handed to the processor, not that every item was
                    // stored, because failures on single items are caught inside it.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same gating, parameters, URL choice and token as SyncNovedades; only the processing
        /// differs, since the reply goes to ProcesaNotificaciones.
        /// </summary>
        public async Task<bool> SyncNotificaciones(bool forceSync, bool desdeNotificacion = false)
        {
            if (user == null)
            {
                return false;
            }
            else if (forceSync && CrossConnectivity.Current.IsConnected)
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();

                notificacionDao.GetLastSync();
                string rol = user.Rol;
                int idintranet = user.IdIntranetColegio;
                int tipo = user.Tipo;
                int idpersona = user.GetIdPersona();
                string deviceid = utils.GetDeviceToken();

                dictionary.Add("last_sync", "1970-12-12 21:54:53.886");
                dictionary.Add("rol", rol);
                dictionary.Add("idintranet", idintranet.ToString());
                dictionary.Add("tipo", tipo.ToString());
                dictionary.Add("idpersona", idpersona.ToString());
                dictionary.Add("deviceid", deviceid);

                string u = desdeNotificacion ? Connection2.novedades_desde_push_url : Connection2.novedades_url;
                string codigoPais = user.CodigoPais;
                JArray token = utils.getGenericToken(rol, codigoPais, idpersona.ToString());
                var jresult = await conn.GetFromAPIAsync(dictionary, u, token);
                if (jresult != null)
                {
                    JObject jgroup = (JObject)jresult;

                    // Notificacion records are upserted in place and nothing is cleared first,
                    // unlike the novedades path.
                    ProcesaNotificaciones(jgroup, desdeNotificacion);

                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Expects json.contenido.novedades to exist; if contenido or novedades is absent the
        /// lookup throws before the loop, and that exception leaves this method because only the
        /// per-item work is guarded.
        /// </summary>
        public void ProcesaNotificaciones(JObject json, bool pendienteDeNotificar)
        {
            var _notificaciones = ((JObject)json["contenido"])["novedades"].Children().ToList();
            if (_notificaciones != null)
            {
                foreach (JToken jnotificaciones in _notificaciones)
                {
                    // Guards each item separately: a malformed item is skipped and the loop moves
                    // on to the next one.
                    try
                    {
                        // Each item is re-serialized compactly and deserialized into a
                        // Notificacion; Local time-zone handling converts parsed date values to
                        // local time.
                        string notificacions = jnotificaciones.ToString(Formatting.None);

                        Notificacion notificacion = JsonConvert.DeserializeObject<Notificacion>(notificacions, new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Local });
                        // publica is converted through IConvertible: 1 or true gives true, 0 or
                        // false gives false, and a missing key (null) gives false, which sends the
                        // item to the delete branch.
                        bool publica = Convert.ToBoolean((object)jnotificaciones["publica"]);
                        // A missing categoria converts to an empty string, not null.
                        string categoria = Convert.ToString((object)jnotificaciones["categoria"]);
                        JToken datos = jnotificaciones["datos"];
                        // datos is kept on the record as JSON text; a missing datos throws here
                        // and the catch skips the item.
                        notificacion.Datos= datos.ToString();

                        notificacion.PendienteDeNotificar = pendienteDeNotificar;

                        // A public item is upserted; a non-public one is not saved and instead
                        // removes every stored entry of its category.
                        if (publica)
                        {
                            notificacionDao.InsertOrUpdateNotificacion(notificacion);     
                            notificacionDao.updateNotificacion();
                        }
                        else
                        {
                            notificacionDao.deleteByCategoria(categoria);
                        }
                        
                    }
                    catch (Exception e)
                    { }
                }
            }
        }

        /// <summary>
        /// Same per-item rules as ProcesaNotificaciones, but writes Novedad records and begins by
        /// clearing all stored novedades, so afterwards the store holds only the public items of
        /// this reply that parsed without error.
        /// </summary>
        public void ProcesaNovedades(JObject json, bool pendienteDeNotificar)
        {
            notificacionDao.deleteAllNovedades();
            var _notificaciones = ((JObject)json["contenido"])["novedades"].Children().ToList();
            if(_notificaciones != null)
            {
                foreach (JToken jnotificaciones in _notificaciones)
                {
                    try
                    {
                        string notificacions = jnotificaciones.ToString(Formatting.None);

                        // Deserialized as Novedad rather than Notificacion, so the two processors
                        // fill different record types from the same reply shape.
                        Novedad novedad = JsonConvert.DeserializeObject<Novedad>(notificacions, new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Local });
                        JToken leido = jnotificaciones["leido"];
                        bool publica = Convert.ToBoolean((object)jnotificaciones["publica"]);
                        string categoria = Convert.ToString((object)jnotificaciones["categoria"]);
                        JToken datos = jnotificaciones["datos"];
                        novedad.Datos = datos.ToString();

                        novedad.PendienteDeNotificar = pendienteDeNotificar;

                        if (publica)
                        {
                            // The upsert is followed by updateNovedades for each item, so that
                            // update runs once per public item.
                            notificacionDao.InsertOrUpdate(novedad);
                            notificacionDao.updateNovedades();
                        }
                        else
                        {
                            notificacionDao.deleteByCategoria(categoria);
                        }                        
                    }
                    catch (Exception e)
                    { }
                }
            }
        }

        /// <summary>
        /// Synchronous fetch of visibility settings. Returns Accion(16, true, "") when offline,
        /// when the reply or its contenido is null, or on any exception, including one from a
        /// missing session user; returns Accion(5, true, "msj_el_colegio_no_publica") for estado
        /// codigo 5; otherwise returns what ManejadorDeErrores.ProcesarEstado decides.
        /// </summary>
        public ManejadorDeErrores.Accion updateConfigNovedades()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    string rol = user.Rol;
                    int idintranet = user.IdIntranetColegio;
                    int tipo = user.Tipo;
                    int idpersona = user.GetIdPersona();

                    // Unlike the sync methods, this request takes int-valued parameters and goes
                    // through the blocking GetFromAPI2.
                    Dictionary<string, int> dictionary = new Dictionary<string, int>();
                    dictionary.Add("idcolegio", idintranet);

                    string codigoPais = user.CodigoPais;
                    JArray token = utils.getGenericToken(rol, codigoPais,idpersona.ToString());
                    JObject jresult = conn.GetFromAPI2(dictionary, Connection2.novedades_permisos_url, token);
                    if (jresult == null)
                    {
                        // A null reply gets the same Accion as being offline.
                        return new ManejadorDeErrores.Accion(16, true, "");
                    }

                    JObject jestado = (JObject)jresult.GetValue("estado");
                    int action = (int)jestado.GetValue("codigo");
                    // Codigo 5 is answered here, before the generic estado handling sees it.
                    if (action == 5)
                    {
                        return new ManejadorDeErrores.Accion(5, true, "msj_el_colegio_no_publica");
                    }

                    var result = ManejadorDeErrores.Instance.ProcesarEstado(jestado);
                    // Stored settings are only touched when ProcesarEstado says to process;
                    // otherwise its Accion is returned and the store stays as it was.
                    if (result.Procesar)
                    {
                        JObject jcontenido = (JObject)jresult.GetValue("contenido");

                        if (jcontenido == null)
                        {
                            return new ManejadorDeErrores.Accion(16, true, "");
                        }

                        novedadesDao = new NotificacionDao();
                        // Existing settings are deleted before the new ones are inserted, so the
                        // store mirrors novedadesPermiso; if that array is absent, the foreach
                        // throws after the delete and the catch returns Accion 16.
                        novedadesDao.deleteAll();
                        JArray datos = (JArray)jcontenido.SelectToken("novedadesPermiso", false);
                        foreach (var jItem in datos)
                        {
                            // Each item must be a JObject; ConfigVisualizacionNovedades leaves any
                            // field it cannot read at its default.
                            ConfigVisualizacionNovedades nuevoPermiso = new ConfigVisualizacionNovedades((JObject)jItem);
                            novedadesDao.insertConfig(nuevoPermiso);
                        }

                        // secciones is optional; when present it is passed to
                        // SeccionesController.update together with false.
                        JToken secciones = jcontenido.SelectToken("secciones");
                        if (secciones != null)
                        {
                            new SeccionesController().update(secciones, false);
                        }
                    }

                    return result;
                }
                else
                {
                    return new ManejadorDeErrores.Accion(16, true, "");
                }
            }
            catch (Exception e)
            {
                return new ManejadorDeErrores.Accion(16, true, "");
            }
        }


        /// <summary>
        /// Returns the stored Novedad records exactly as NotificacionDao.Get gives them.
        /// </summary>
        public List<Novedad> GetNotificaciones()
        {
            List<Novedad> notificaciones = notificacionDao.Get();
            return notificaciones;
        }

        /// <summary>
        /// Builds list-row text for a stored Novedad. dictionary supplies labels by key, and a
        /// missing key gives an empty label. Titles combine the label with the student's first
        /// names from local storage, Subtitulo1 takes one datos field or an empty string,
        /// Subtitulo2 is the time since dts in relative words, and RutaImagen is the icon for the
        /// category. A category with no case returns an object with nothing set.
        /// </summary>
        public static Novedad.NotificacionParaUI GetNotificacionParaUI(Novedad n, Dictionary<string, string> dictionary, string os)
        {
            IUtils utils;
            // Resolved on every call because the method is static and has no instance field to
            // hold IUtils.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                utils = scope.Resolve<IUtils>();
            }
            if (utils == null)
            {                
                return null;
            }

            Novedad.NotificacionParaUI notificacionUI = new Novedad.NotificacionParaUI();
            string subtitulo1 = "";
            string subtitulo2 = "";

            DateTime fechaHora = Convert.ToDateTime(n.dts);

            VariablesSesionDAO variables = new VariablesSesionDAO();

            switch (n.Categoria)
            {
                case Novedad.AGENDA:
                    subtitulo1 = n.GetDato("titulo_evento");
                    // Convert.ToInt32 turns a missing idalumno into 0, which getNombreAlumno
                    // answers with an empty name; a non-numeric value throws FormatException out
                    // of this method, since nothing here catches it.
                    notificacionUI.NombreAlumno = getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));                
                    // With the agenda label present and the student found, Titulo is the label, a
                    // space, then the first names; with neither present it is a single space.
                    notificacionUI.Titulo = (dictionary.ContainsKey("agenda") ? dictionary["agenda"] : "") + " " + getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = subtitulo1;
                    }
                    else
                    {
                        notificacionUI.Subtitulo1 = string.Empty;
                    }
                    
                    // dts is compared with DateTime.Now in the current culture; for example, an
                    // item two hours older than now reads as "2 hours ago" under an English
                    // culture.
                    subtitulo2 = Convert.ToDateTime(n.dts).Humanize(utcDate: true, dateToCompareAgainst: DateTime.Now, culture: CultureInfo.CurrentCulture);
                    notificacionUI.Subtitulo2 = subtitulo2;
                    // RutaImagen comes from IUtils, looked up by the item's own category name.
                    notificacionUI.RutaImagen = utils.GetSectionIconPath(n.Categoria);
                    break;
                case Novedad.MATERIAL_DOCENTE:
                    subtitulo1 = n.GetDato("nombre_archivo");
                    notificacionUI.NombreAlumno = getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));
                    notificacionUI.Titulo = (dictionary.ContainsKey("material_docente") ? dictionary["material_docente"] : "") + " " + getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = subtitulo1;
                    }
                    else
                    {
                        notificacionUI.Subtitulo1 = string.Empty;
                    }
                    
                    subtitulo2 = Convert.ToDateTime(n.dts).Humanize(utcDate: true, dateToCompareAgainst: DateTime.Now, culture: CultureInfo.CurrentCulture);
                    notificacionUI.Subtitulo2 = subtitulo2;
                    notificacionUI.RutaImagen = utils.GetSectionIconPath(n.Categoria);

                    break;
                case Novedad.AVISODECOBRANZA:
                    // Example: montoapagar "15000" and moneda "CLP" give "15000 (CLP)"; the
                    // concatenation is never null, so missing values show as " ()".
                    subtitulo1 = n.GetDato("montoapagar") + " (" + n.GetDato("moneda") + ")";
                    notificacionUI.NombreAlumno = getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));
                    // The only category here whose title carries no student name.
                    notificacionUI.Titulo = dictionary.ContainsKey("avisodecobranza") ? dictionary["avisodecobranza"] : "";
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = subtitulo1;
                    }
                    else
                    {
                        notificacionUI.Subtitulo1 = string.Empty;
                    }
                    
                    subtitulo2 = Convert.ToDateTime(n.dts).Humanize(utcDate: true, dateToCompareAgainst: DateTime.Now, culture: CultureInfo.CurrentCulture);
                    notificacionUI.Subtitulo2 = subtitulo2;
                    notificacionUI.RutaImagen = utils.GetSectionIconPath(n.Categoria);

                    break;
                case Novedad.ANOTACION:
                    subtitulo1 = n.GetDato("motivo");
                    notificacionUI.NombreAlumno = getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));
                    // Order here is name, label, then conduct word; for tipo "+" the title ends in
                    // " positiva".
                    notificacionUI.Titulo = getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno"))) + " " + (dictionary.ContainsKey("anotacion") ? dictionary["anotacion"] : "") + " " + getTipoConducta(n.GetDato("tipo"));
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = subtitulo1;
                    }
                    else
                    {
                        notificacionUI.Subtitulo1 = string.Empty;
                    }
                    
                    subtitulo2 = Convert.ToDateTime(n.dts).Humanize(utcDate: true, dateToCompareAgainst: DateTime.Now, culture: CultureInfo.CurrentCulture);
                    notificacionUI.Subtitulo2 = subtitulo2;
                    // Anotación items use the "conducta" icon instead of one looked up by their
                    // own category.
                    notificacionUI.RutaImagen = utils.GetSectionIconPath("conducta");

                    break;
             case Novedad.ATRASO:
                    subtitulo1 = n.GetDato("observacion");
                    notificacionUI.NombreAlumno = getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));                    
                    notificacionUI.Titulo =(dictionary.ContainsKey("atraso") ? dictionary["atraso"] : "")+ " "+ getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));

                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = subtitulo1;
                    }
                    else
                    {
                        notificacionUI.Subtitulo1 = string.Empty;
                    }

                    subtitulo2 = Convert.ToDateTime(n.dts).Humanize(utcDate: true, dateToCompareAgainst: DateTime.Now, culture: CultureInfo.CurrentCulture);
                    notificacionUI.Subtitulo2 = subtitulo2;
                    notificacionUI.RutaImagen = utils.GetSectionIconPath(n.Categoria);
                    break;
                case Novedad.INASISTENCIADIARIA:
                    subtitulo1 = n.GetDato("observacion");
                    notificacionUI.NombreAlumno = getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));                    
                    notificacionUI.Titulo =(dictionary.ContainsKey("inasistenciadiaria") ? dictionary["inasistenciadiaria"] : "")+ " " + getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = subtitulo1;
                    }
                    else
                    {
                        notificacionUI.Subtitulo1 = string.Empty;
                    }

                    subtitulo2 = Convert.ToDateTime(n.dts).Humanize(utcDate: true, dateToCompareAgainst: DateTime.Now, culture: CultureInfo.CurrentCulture);
                    notificacionUI.Subtitulo2 = subtitulo2;
                    notificacionUI.RutaImagen = utils.GetSectionIconPath(n.Categoria);
                    break;
                case Novedad.INASISTENCIAHORADETALLE:
                    subtitulo1 = n.GetDato("observacion");
                    notificacionUI.NombreAlumno = getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));                    
                    notificacionUI.Titulo =(dictionary.ContainsKey("inasistenciahoradetalle") ? dictionary["inasistenciahoradetalle"] : "")+ " " + getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = subtitulo1;
                    }
                    else
                    {
                        notificacionUI.Subtitulo1 = string.Empty;
                    }

                    subtitulo2 = Convert.ToDateTime(n.dts).Humanize(utcDate: true, dateToCompareAgainst: DateTime.Now, culture: CultureInfo.CurrentCulture);
                    notificacionUI.Subtitulo2 = subtitulo2;
                    notificacionUI.RutaImagen = utils.GetSectionIconPath(n.Categoria);
                    break;
                case Novedad.INASISTENCIAHORAACUMULADA:
                    // No datos field is read for this category, so subtitulo1 keeps its initial
                    // empty string and Subtitulo1 is empty.
                    notificacionUI.NombreAlumno = getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));                    
                    notificacionUI.Titulo =(dictionary.ContainsKey("inasistenciahoraacumulada") ? dictionary["inasistenciahoraacumulada"] : "")+ " " + getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = subtitulo1;
                    }
                    else
                    {
                        notificacionUI.Subtitulo1 = string.Empty;
                    }

                    subtitulo2 = Convert.ToDateTime(n.dts).Humanize(utcDate: true, dateToCompareAgainst: DateTime.Now, culture: CultureInfo.CurrentCulture);
                    notificacionUI.Subtitulo2 = subtitulo2;
                    notificacionUI.RutaImagen = utils.GetSectionIconPath(n.Categoria);
                    break;
                case Novedad.INFORME_ALUMNO:
                    // Subtitulo1 shows the raw idevento value.
                    subtitulo1 = n.GetDato("idevento");
                    notificacionUI.NombreAlumno = getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));                    
                    notificacionUI.Titulo =(dictionary.ContainsKey("informe_alumno") ? dictionary["informe_alumno"] : "")+ " " + getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = subtitulo1;
                    }
                    else
                    {
                        notificacionUI.Subtitulo1 = string.Empty;
                    }

                    subtitulo2 = Convert.ToDateTime(n.dts).Humanize(utcDate: true, dateToCompareAgainst: DateTime.Now, culture: CultureInfo.CurrentCulture);
                    notificacionUI.Subtitulo2 = subtitulo2;
                    notificacionUI.RutaImagen = utils.GetSectionIconPath(n.Categoria);
                    break;
                case Novedad.ENFERMERIA:
                    subtitulo1 = n.GetDato("observaciones");
                    notificacionUI.NombreAlumno = getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));                    
                    notificacionUI.Titulo =(dictionary.ContainsKey("enfermeria") ? dictionary["enfermeria"] : "")+ " " + getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")));
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = subtitulo1;
                    }
                    else
                    {
                        notificacionUI.Subtitulo1 = string.Empty;
                    }

                    // Only this category passes dts through ToLocalTime before humanizing it.
                    subtitulo2 = Convert.ToDateTime(n.dts).ToLocalTime().Humanize(utcDate: true, dateToCompareAgainst: DateTime.Now, culture: CultureInfo.CurrentCulture);
                    notificacionUI.Subtitulo2 = subtitulo2;
                    notificacionUI.RutaImagen = utils.GetSectionIconPath(n.Categoria);
                    break;
            }
            return notificacionUI;
        }

        /// <summary>
        /// Builds fixed Spanish message text for a Notificacion, with wording chosen by the session
        /// user's Tipo: Tipo 1 names the student, and any other Tipo uses second-person wording. In
        /// most cases Subtitulo1 is set to the same text as Titulo, and only when the datos field
        /// read into subtitulo1 is non-null; otherwise it is left unset. INASISTENCIAHORAACUMULADA
        /// sets Subtitulo1 to a subtitle or an empty string instead. Categories with no case return
        /// an object with nothing set.
        /// </summary>
        public static Novedad.NotificacionParaUI GetNotificacionParaCategorias(Notificacion n)
        {
            IUtils utils;
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                utils = scope.Resolve<IUtils>();
            }
            if (utils == null)
            {
                return null;
            }

            Novedad.NotificacionParaUI notificacionUI = new Novedad.NotificacionParaUI();
            string subtitulo1 = "";
            string titulo = "";
          
         // The session is read fresh here, unlike the instance methods, which use the user
         // captured at construction.
         if(LoginController.Instance.getSession().Tipo==1)
            {
         switch (n.Categoria)
            {
                case Novedad.AGENDA:
                    subtitulo1 = n.GetDato("titulo_evento");
                    titulo = "Nuevo Evento en la Agenda de "+getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")))+": "+subtitulo1;
                    notificacionUI.Titulo = titulo;
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }
                    break;

                case Novedad.MATERIAL_DOCENTE:
                    subtitulo1 = n.GetDato("nombre_archivo");
                    titulo = "Hay una nueva guía";
                    notificacionUI.Titulo =titulo;
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }

                    break;

                case Novedad.AVISODECOBRANZA:
                    // Example: moneda "CLP" and montoapagar "15000" give "Tiene un nuevo aviso de
                    // cobranza por CLP (15000)", currency first, the reverse of the list-row
                    // subtitle.
                    titulo = "Tiene un nuevo aviso de cobranza por " + n.GetDato("moneda") + " (" + n.GetDato("montoapagar") + ")";
                    subtitulo1 = n.GetDato("moneda") + " (" + n.GetDato("montoapagar") + ")";
                    notificacionUI.Titulo = titulo;
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }

                    break;
               case Novedad.ATRASO:
                    // fecha is inserted exactly as stored in datos, with no date formatting
                    // applied.
                    titulo = "Se registró un atraso para " + getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno")))+ " el "+ n.GetDato("fecha");
                    subtitulo1 = n.GetDato("observacion");
                    notificacionUI.Titulo = titulo;
                    
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }

                    break;
                case Novedad.ANOTACION:
                    subtitulo1 = n.GetDato("motivo");
                    titulo = getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno"))) + " tiene una nueva anotación "+ getTipoConducta(n.GetDato("tipo"));
                    notificacionUI.Titulo = titulo;
                   
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }

                    break;
   
                case Novedad.INASISTENCIADIARIA:
                    titulo = "Se registró una inasistencia para " + getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno"))) + " el " + n.GetDato("fecha");
                    subtitulo1 = n.GetDato("observacion");
                    notificacionUI.Titulo = titulo;
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }
                    break;
                
                case Novedad.INASISTENCIAHORADETALLE:
                    titulo = "Se registró una inasistencia para " + getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno"))) + " el " + n.GetDato("fecha");
                    subtitulo1 = n.GetDato("observacion");
                    notificacionUI.Titulo = titulo;
                   
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }
                    break;
                case Novedad.INASISTENCIAHORAACUMULADA:
                     // In this branch subtitulo1 keeps its initial empty string, so Subtitulo1
                     // becomes empty.
                     titulo = "Se registró una inasistencia para " + getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno"))) + " el " + n.GetDato("fecha");
                    notificacionUI.Titulo = titulo;
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = subtitulo1;
                    }
                    else
                    {
                        notificacionUI.Subtitulo1 = string.Empty;
                    }
                    break;

                case Novedad.INFORME_ALUMNO:
                    subtitulo1 = n.GetDato("idevento");
                    titulo = "Se registró un informe para " + getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno"))) + " el " + n.GetDato("fecha");
                    notificacionUI.Titulo = titulo;
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }

                    break;
                case Novedad.ENFERMERIA:
                    subtitulo1 = n.GetDato("id_evento");
                    titulo = "Se registró una visita de " + getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno"))) + " el " + n.GetDato("fecha");
                    notificacionUI.Titulo = titulo;
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }
                    break;
                
            }
            }
            else{
         // Second-person wording: no student name except in INASISTENCIAHORAACUMULADA, and no
         // AVISODECOBRANZA case, so such items return an empty object.
         switch (n.Categoria)
            {
                case Novedad.AGENDA:
                    subtitulo1 = n.GetDato("titulo_evento");
                    titulo = "Nuevo Evento en tu Agenda:";  
                    notificacionUI.Titulo = titulo;
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }
                    break;

                case Novedad.MATERIAL_DOCENTE:
                    subtitulo1 = n.GetDato("nombre_archivo");
                    titulo = "Hay una nueva guía";
                    notificacionUI.Titulo = titulo;
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }

                    break;
                
                case Novedad.ANOTACION:
                    titulo = "Tienes una nueva anotación " + getTipoConducta(n.GetDato("tipo"));
                    subtitulo1 = n.GetDato("motivo");
                    notificacionUI.Titulo = titulo;

                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }

                    break;
     
               
                case Novedad.ATRASO:
                    subtitulo1 = n.GetDato("nombre_archivo");
                    titulo = "Se registró un atraso para el día " + n.GetDato("fecha");
                    notificacionUI.Titulo = titulo;

                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }

                    break;
                case Novedad.INASISTENCIADIARIA:
                    subtitulo1 = n.GetDato("nombre_archivo");
                    titulo = "Se registró una inasistencia para el día " + n.GetDato("fecha");
                    notificacionUI.Titulo = titulo;
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }
                    break;
                
                case Novedad.INASISTENCIAHORADETALLE:
                    subtitulo1 = n.GetDato("nombre_archivo");
                    titulo = "Se registró una inasistencia para el día " + n.GetDato("fecha");
                    notificacionUI.Titulo = titulo;

                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }
                    break;
                // The one case in this branch that still names the student and shows observacion
                // as the subtitle, or an empty string when it is missing.
                case Novedad.INASISTENCIAHORAACUMULADA:
                    titulo = "Se registró una inasistencia para " + getNombreAlumno(Convert.ToInt32(n.GetDato("idalumno"))) + " el " + n.GetDato("fecha");
                    subtitulo1 = n.GetDato("observacion");
                    notificacionUI.Titulo = titulo;

                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = subtitulo1; 
                    }
                    else
                    {
                        notificacionUI.Subtitulo1 = string.Empty;
                    }
                    break;
                
                case Novedad.INFORME_ALUMNO:
                    subtitulo1 = n.GetDato("idevento");
                    titulo = "Se registró un nuevo informe para el día"+ n.GetDato("fecha");
                    notificacionUI.Titulo = titulo;
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }

                    break;
                case Novedad.ENFERMERIA:
                    subtitulo1 = n.GetDato("id_evento");
                    titulo = "Se registró una nueva visita para el día" + n.GetDato("fecha");
                    notificacionUI.Titulo = titulo;
                    if (subtitulo1 != null)
                    {
                        notificacionUI.Subtitulo1 = titulo;
                    }
                    break;
                
            }
            }

            return notificacionUI;
        }

        /// <summary>
        /// Delegates to the store's updateNovedades, the same call ProcesaNovedades makes after
        /// each upsert.
        /// </summary>
        public void ActualizarNovedades()
        {
            notificacionDao.updateNovedades();
        }
        
        /// <summary>
        /// Returns Novedad records from GetParaEnvio, while GetNotificacionesParaEnvio2 returns the
        /// Notificacion counterpart from its own query.
        /// </summary>
        public List<Novedad> GetNotificacionesParaEnvio()
        {
            List<Novedad> novedades = notificacionDao.GetParaEnvio();
            return novedades;
        }

        public List<Notificacion> GetNotificacionesParaEnvio2()
        {
            List<Notificacion> novedades = notificacionDao.GetNotificacionParaEnvio();            
            return novedades;
        }

        /// <summary>
        /// Clears the flag on the passed object before persisting, so the in-memory copy changes
        /// even when the store write is skipped or fails.
        /// </summary>
        public void MarcarComoNotificada(Notificacion n)
        {
            n.PendienteDeNotificar = false;
            if (notificacionDao != null)
            {
                notificacionDao.MarcarComoNotificada(n);
            }
        }

        /// <summary>
        /// Looks up the agenda event, then its student, and returns the student's Curso; an
        /// exception anywhere along that chain yields an empty string.
        /// </summary>
        private static string getAlumnoByAgenda(int idEvento)
        {
            string curso = "";
            try
            {
                AgendaController agenda = new AgendaController();
                EventoAgenda evento = agenda.getEvento(idEvento);
                ZalvoTra.DAL.AlumnoDAO alumnoDAO = new DAL.AlumnoDAO();

                Alumno alumno = alumnoDAO.getById(evento.IdAlumno);
                curso = alumno.Curso;
            }
            catch (Exception e)
            {
                
            }
            return curso;
        }

        /// <summary>
        /// Returns the student's Nombres from local storage; if the lookup throws or yields no
        /// student, dereferencing it throws and the catch leaves the empty string, so callers never
        /// see an exception from this method.
        /// </summary>
        private static string getNombreAlumno(int idAlumno)
        {
            string nombre = "";
            try
            {
                ZalvoTra.DAL.AlumnoDAO alumnoDAO = new DAL.AlumnoDAO();

                Alumno alumno = alumnoDAO.getById(idAlumno);
                nombre = alumno.Nombres;
            }
            catch (Exception e)
            {

            }
            return nombre;
        }

        /// <summary>
        /// Maps conduct symbols to Spanish adjectives: "+" gives positiva, "-" gives negativa, "="
        /// gives neutra; anything else, including null, gives an empty string, which leaves a
        /// trailing space in the callers' titles.
        /// </summary>
        private static string getTipoConducta(string tipoParametro)
        {
            if (tipoParametro == "+")
            {
                return "positiva";
            }
            if (tipoParametro == "-")
            {
                return "negativa";
            }
            if (tipoParametro == "=")
            {
                return "neutra";
            }
            return "";
        }
    }
}
