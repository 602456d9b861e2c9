/*
 * Keeps one shared SQLite connection for the app and builds the schema for every model table on
 * it. getInstance opens the connection through an ISQLite service resolved from the Autofac
 * container, then creates the tables, makes a lock object and runs Prefijo.LoadCsv; later calls
 * return the cached instance. The other methods close and reopen that same static connection
 * before changing the schema: they rebuild it on the account-switch connection, migrate it, drop
 * it, or empty single tables. The connection, lock and instance live in static fields, so each
 * call changes what every holder of the instance sees, and deleteInstance resets all three.
 */
using Autofac;
using System;
using System.Threading.Tasks;
using Models = ZalvoTra;

namespace ZalvoTra.DAL
{
    /// <summary>
    /// Singleton with a private constructor and no instance fields, so instance members and static
    /// members read and write the same static state. A maintainer holding an instance gets nothing
    /// fixed from it: whatever connection or lock the static fields hold at the moment of the call
    /// is what getConnection and getLocker hand back.
    /// </summary>
    public class SNMobileDatabase
    {
        /// <summary>
        /// Cached result of getInstance. It is assigned before any table is created, so once it is
        /// set, later getInstance calls return it without running the table list again. Only
        /// deleteInstance sets it back to null. The maintenance methods never change it.
        /// </summary>
        private static SNMobileDatabase instance;
        /// <summary>
        /// Lock object handed out by getLocker. It stays null until getInstance has created the
        /// GoogleColegio table, and deleteInstance sets it to null again. Each new instance gets a
        /// fresh object, so code locking on the object from before a deleteInstance does not
        /// exclude code locking on the one from after it.
        /// </summary>
        private static object _locker;
        /// <summary>
        /// The one connection that every method here reads and writes. createDatabase,
        /// updateDatabase, resetSeccionesSync, deleteTables and recreateExtActivitiesTable all
        /// close it and put a new one in its place. A reference fetched earlier through
        /// getConnection can therefore point at a connection these methods have already closed and
        /// disposed.
        /// </summary>
        private static SQLite.SQLiteConnection _connection;

        /// <summary>
        /// Private, so getInstance is the only place an instance is created, and it does so only
        /// while the cached instance is null.
        /// </summary>
        private SNMobileDatabase()
        {
        }

        /// <summary>
        /// Closes and disposes the shared connection and clears the lock and the cached instance.
        /// The next getInstance then opens a new connection and runs the full table list and
        /// Prefijo.LoadCsv again. _connection must be non-null when this runs: if getInstance never
        /// opened one, the first line throws NullReferenceException and nothing is cleared.
        /// </summary>
        public static void deleteInstance()
        {
            // Close comes before Dispose. The field still holds the disposed object afterwards, so
            // getConnection on an instance kept from before returns that object until a later
            // getInstance or maintenance method replaces it.
            _connection.Close();
            _connection.Dispose();
            // From here until the next successful getInstance, getLocker returns null to any
            // caller that still holds an old instance.
            _locker = null;
            instance = null;

            // WaitForPendingFinalizers waits only for objects already queued for finalization. The
            // Collect that follows can queue more finalizers, and this method does not wait for
            // those. Both calls block the calling thread.
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }

        /// <summary>
        /// Returns the cached instance, or builds it on first use. tipo picks the connection: 2
        /// opens the account-switch one through GetConnectionCambioCuenta, and any other value,
        /// including the default 1, opens GetConnection. For example, getInstance(3) takes the
        /// regular path. tipo is ignored once an instance exists, so getInstance(2) after
        /// getInstance() returns the instance that was built on the regular connection.
        /// </summary>
        public static SNMobileDatabase getInstance(int tipo = 1)
        {
            // Only the first call, or the first call after deleteInstance, gets past this check.
            // Everything inside runs once for each new instance.
            if (instance == null)
            {
                var container = AppContainer.Container;

                // The scope is used only to resolve ISQLite. The connection it produces is kept in
                // the static field and is still used after the scope is disposed.
                using (var scope = AppContainer.Container.BeginLifetimeScope())
                {
                    // Resolve throws if ISQLite is not registered in the container. That exception
                    // is not caught here, so it reaches the caller with instance still null, and
                    // the next call tries again.
                    var _database = scope.Resolve<ISQLite>();

                    if (_database != null)
                    {
                        // Only the exact value 2 selects the account-switch connection. Every
                        // other int, negative numbers and 0 included, falls through to the regular
                        // one.
                        if (tipo == 2)
                        {
                            _connection = _database.GetConnectionCambioCuenta();
                        }
                        else
                        {
                            _connection = _database.GetConnection();
                        }
                        if (_connection == null)
                        {
                            // Returns before instance is set, so no tables are touched and the
                            // next call retries. _connection is left null here, so a
                            // deleteInstance call made now throws on the null field.
                            return null;
                        }
                    } else
                    {
                        // No connection was assigned on this path, so _connection keeps whatever
                        // value it had before this call.
                        return null;
                    }

                }

                // Assigned before the tables are created. If any CreateTable below throws, the
                // exception reaches the caller, but instance stays set. Later calls then return it
                // without creating the remaining tables, setting the lock or running
                // Prefijo.LoadCsv.
                instance = new SNMobileDatabase();
                // CreateTable makes each table if it is missing. If the table exists, it adds any
                // columns the model has that the table lacks, and it keeps existing rows and extra
                // columns. For example, a property added to Alumno becomes a new column on the
                // next run, while a removed property leaves its column in place.
                _connection.CreateTable<Models.Alumno>();
                // These calls run with no surrounding transaction, so each CreateTable commits on
                // its own. This list is kept separately from the ones in createDatabase,
                // updateDatabase and deleteTables, and a model added to one list is not created or
                // dropped by the others.
                _connection.CreateTable<Models.Aplicacion>();
                _connection.CreateTable<Models.Anotaciones>();
                _connection.CreateTable<Models.Asignatura>();
                _connection.CreateTable<Models.Atraso>();
                _connection.CreateTable<Models.CalificacionesRow>();
                _connection.CreateTable<Models.CalificacionesPromedios2>();
                _connection.CreateTable<Models.Castigos>();
                _connection.CreateTable<Models.Colegio>();
                _connection.CreateTable<Models.ColumnConfig>();
                _connection.CreateTable<Models.Companeros>();
                _connection.CreateTable<Models.Condicionalidad>();
                _connection.CreateTable<Models.ConfigVisualizacionCalificaciones>();
                _connection.CreateTable<Models.ConfigVisualizacionCompaneros>();
                _connection.CreateTable<Models.ConfigVisualizacionConducta>();
                _connection.CreateTable<Models.ConfigVisualizacionFotografias>();
                _connection.CreateTable<Models.ConfigVisualizacionInformes>();
                _connection.CreateTable<Models.ConfigVisualizacionProfesores>();
                _connection.CreateTable<Models.ConfigVisualizacionComunicaciones>();
                _connection.CreateTable<Models.ConfigVisualizacionObservaciones>();
                _connection.CreateTable<Models.ConfigVisualizacionCobranza>();
                _connection.CreateTable<Models.ConfigVisualizacionPagos>();
                _connection.CreateTable<Models.ConfigVisualizacionAgenda>();
                _connection.CreateTable<Models.ConfigVisualizacionSalud>();
                _connection.CreateTable<Models.ConfigVisualizacionHorario>();
                _connection.CreateTable<Models.EncabezadoConducta>();
                _connection.CreateTable<Models.ConfigVisualizacionNovedades>();
                _connection.CreateTable<Models.ConfigVisualizacionMapasDeAprendizaje>();
                _connection.CreateTable<Models.IdRelFamIdFamilia>();
                _connection.CreateTable<Models.InasistenciaDiaria>();
                _connection.CreateTable<Models.InasistenciaHoraAcumulada>();
                _connection.CreateTable<Models.InasistenciaHoraDetalle>();
                _connection.CreateTable<Models.Periodo>();
                _connection.CreateTable<Models.ProfJefe>();
                _connection.CreateTable<Models.RelFam>();
                _connection.CreateTable<Models.Suspensiones>();
                _connection.CreateTable<Models.Usuario>();
                _connection.CreateTable<Models.VariablesSesion>();
                _connection.CreateTable<Models.VariablesSesion2>();
                // Tables are created in the order listed. An exception stops the list at that
                // table and leaves every later table uncreated for this instance.
                _connection.CreateTable<Models.Informe>();
                _connection.CreateTable<Models.Profesor>();
                _connection.CreateTable<Models.IdAlumnoIdAsignatura>();
                _connection.CreateTable<Models.Horario>();
                _connection.CreateTable<Models.Resumen>();
                _connection.CreateTable<Models.Subasignatura>();
                _connection.CreateTable<Models.Estadistica>();
                _connection.CreateTable<Models.CalificacionesUltimoAcceso>();
                _connection.CreateTable<Models.Comunicacion>();
                _connection.CreateTable<Models.ComunicacionAdjunto>();
                _connection.CreateTable<Models.ComunicacionModuloAdjuntos>();
                _connection.CreateTable<Models.Seccion>();
                _connection.CreateTable<Models.SeccionSync>();
                _connection.CreateTable<Models.Observacion>();
                _connection.CreateTable<Models.ObservacionPj>();
                _connection.CreateTable<Models.Meta>();
                _connection.CreateTable<Models.Cobro>();
                _connection.CreateTable<Models.Pago>();
                _connection.CreateTable<Models.TaxDocument>();
                // Only EventoAgenda is guarded here. Any error from its CreateTable is swallowed
                // and the remaining tables are still created, while EventoAgenda stays in whatever
                // state it was. updateDatabase is the path that drops it and rebuilds it from the
                // model.
                try
                {
                    _connection.CreateTable<Models.EventoAgenda>();
                }
                catch (Exception)
                {
                }
                _connection.CreateTable<Models.VisitaEnfermeria>();
                _connection.CreateTable<Models.ControlMedico>();
                _connection.CreateTable<Models.PlanesDeClase>();
                _connection.CreateTable<Models.ConfigPlanes>();
                _connection.CreateTable<Models.Asignatura_Planes>();
                _connection.CreateTable<Models.PlanesAdjuntos>();
                _connection.CreateTable<Models.Calendario>();
                _connection.CreateTable<Models.HorarioAlumno>();
                _connection.CreateTable<Models.DefinicionHoraria>();
                _connection.CreateTable<Models.ExtracurricularesActividad>();
                _connection.CreateTable<Models.ExtracurricularCartActivity>();
                _connection.CreateTable<Models.MaterialDocente>();
                _connection.CreateTable<Models.ConfigVisualizacionMaterialDocente>();
                _connection.CreateTable<Models.DatosPersonalesBasicos>();
                _connection.CreateTable<Models.Prefijo>();
                _connection.CreateTable<Models.Novedad>();
                _connection.CreateTable<Models.Notificacion>();
                _connection.CreateTable<Models.DispositivosAsociados>();
                _connection.CreateTable<Models.Noticias>();
                _connection.CreateTable<Models.ConfigVisualizacionNoticias>();
                _connection.CreateTable<Models.ConfigVisualizacionDatosPersonales>();
                _connection.CreateTable<Models.VariablesGlobales>();
                _connection.CreateTable<Models.AliasCalificaciones>();
                _connection.CreateTable<Models.GoogleColegio>();
                // A new lock object is made for every new instance, partway through the table
                // list. If a CreateTable above this line throws, _locker stays null while instance
                // is already set.
                _locker = new object();
                _connection.CreateTable<Models.SesionesDeClase>();
                
                _connection.CreateTable<Models.ConfigVisualizacionSesionesDeClase>();
                _connection.CreateTable<Models.TokenFenbetorAPI>();
                _connection.CreateTable<Models.BeneficioColegio>();
                _connection.CreateTable<Models.Beneficio>();
                _connection.CreateTable<Models.ComunicacionCloud>();
                _connection.CreateTable<Models.ComunicacionCloudAdjunto>();
                _connection.CreateTable<Models.ComunicacionCloudHilo>();
                _connection.CreateTable<Models.ComunicacionCloudDestinatario>();
                _connection.CreateTable<Models.ConfigSchoolNetCloud>();
                _connection.CreateTable<Models.ComunicacionCloudConfiguracion>();
                _connection.CreateTable<Models.ActEscolarCloudConfiguracion>();
                _connection.CreateTable<Models.EncuestaCovidCloudConfiguration>();
                _connection.CreateTable<Models.RetiroCloudConfiguracion>();
                _connection.CreateTable<Models.AsignaturaMPA>();
                _connection.CreateTable<Models.PeriodoMPA>();
                _connection.CreateTable<Models.MapaMPA>();
                _connection.CreateTable<Models.MapaAprendizajeCloudConfiguracion>();
                _connection.CreateTable<Models.Solicitud>();
                _connection.CreateTable<Models.Autorizado>();
                _connection.CreateTable<Models.AutorizadoTodo>();
                _connection.CreateTable<Models.PersonaAutorizada>();
                _connection.CreateTable<Models.EstadoAutorizado>();
                _connection.CreateTable<Models.MotivoSolicitud>();
                _connection.CreateTable<Models.Familiar>();
                _connection.CreateTable<Models.Permiso>();
                _connection.CreateTable<Models.Adjunto>();
                _connection.CreateTable<Models.ProfJefeCloud>();
                _connection.CreateTable<Models.FiltroAsignatura>();
                _connection.CreateTable<Models.DatosActividades>();
                _connection.CreateTable<Models.ActividadesEscolares>();
                _connection.CreateTable<Models.AnioActividades>();
                _connection.CreateTable<Models.OpcionesFiltro>();
                _connection.CreateTable<Models.ActividadesEscolares>();
                _connection.CreateTable<Models.ActividadEscolarDetalle>();
                _connection.CreateTable<Models.AdjuntosActividadEscolarDetalle>();
                _connection.CreateTable<Models.AdjuntosPropiosActividadEscolarDetalle>();
                _connection.CreateTable<Models.IteracionesActividadEscolarDetalle>();
                _connection.CreateTable<Models.AdjuntosIteracionesActividadEscolarDetalle>();
                _connection.CreateTable<Models.Revision>();
                _connection.CreateTable<Models.RevisionAdjunto>();
                _connection.CreateTable<Models.AlergiasDP>();
                _connection.CreateTable<Models.ContactoEmergenciaDP>();
                _connection.CreateTable<Models.EnfermedadesDP>();
                _connection.CreateTable<Models.VacunaDP>();
                _connection.CreateTable<Models.CampoDP>();
                _connection.CreateTable<Models.CatalogosDP>();
                _connection.CreateTable<Models.TratamientosDP>();
                // Last table of the list. Prefijo.LoadCsv below runs only after every table,
                // Prefijo included, exists. It runs once per new instance, and again on the first
                // getInstance after each deleteInstance.
                _connection.CreateTable<Models.RetirosCargaInicialConfig>();
                //Parche para inserción de prefijos
                Models.Prefijo.LoadCsv();
            }

            // On later calls this returns the cached instance even if the maintenance methods have
            // since replaced _connection. The instance holds no connection of its own, so it
            // always reaches the current one through getConnection.
            return instance;
        }

        /// <summary>
        /// Returns the static connection as it is at the moment of the call, not one tied to this
        /// instance. After createDatabase it is the account-switch connection, and after the other
        /// maintenance methods it is the regular one. After deleteInstance it is a disposed object,
        /// and after a maintenance method that failed once the old connection was closed it can be
        /// null.
        /// </summary>
        public SQLite.SQLiteConnection getConnection()
        {
            return _connection;
        }

        /// <summary>
        /// Returns the shared lock object, or null before getInstance has created it and after
        /// deleteInstance. None of the maintenance methods below take this lock or replace it.
        /// </summary>
        public object getLocker()
        {
            return _locker;
        }

        /// <summary>
        /// Rebuilds the schema on the account-switch connection. It closes the current connection,
        /// waits, reopens through GetConnectionCambioCuenta, and creates every table inside one
        /// transaction. The singleton instance is left as it was, and it shares the new connection
        /// through the static field. Any exception is passed on to the caller, so callers can tell
        /// whether the tables exist.
        /// </summary>
        public static void createDatabase()
        {
            // Each call resolves its own ISQLite instead of reusing the one from getInstance, so
            // it works even when no instance has been built yet.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                var _database = scope.Resolve<ISQLite>();
                // If no ISQLite resolves, _connection keeps its previous value, and that older
                // connection is the one closed below. _database stays null, so the later
                // GetConnectionCambioCuenta call throws and the exception reaches the caller.
                if (_database != null)
                {
                    // The connection closed below is the one GetConnection returns here. It
                    // replaces the field without closing the earlier value, and whether the two
                    // are the same object depends on the ISQLite implementation.
                    _connection = _database.GetConnection();
                }
                try
                {
                    // The close, dispose and nulling happen before the new connection is opened.
                    // If anything after this point throws, _connection is left either null or on
                    // the new connection, and getConnection returns that value.
                    _connection.Close();
                    _connection.Dispose();
                    _connection = null;

                    // Forces a collection on the calling thread between closing the old connection
                    // and opening the new one, so any objects already queued for finalization have
                    // been finalized before the pause starts.
                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();

                    // Blocks the calling thread synchronously for 2000 ms. It calls Wait on the
                    // delay task instead of awaiting it, so the caller cannot continue and nothing
                    // can cancel the pause.
                    Task.Delay(2000).Wait();

                    // Reopens on the account-switch connection, not the regular one. After this
                    // method, the shared connection differs from the one getInstance(1) opened,
                    // until another maintenance method replaces it.
                    _connection = _database.GetConnectionCambioCuenta();
                    // RunInTransaction commits once the action returns. If any CreateTable throws,
                    // it rolls back and rethrows. SQLite table creation and column addition are
                    // transactional, so a failure leaves no table created or altered by this call.
                    _connection.RunInTransaction(() =>
                    {
                        // Inside the transaction the outcome is all or nothing, whatever order the
                        // calls are in.
                        _connection.CreateTable<Models.Alumno>();
                        _connection.CreateTable<Models.Aplicacion>();
                        _connection.CreateTable<Models.Anotaciones>();
                        _connection.CreateTable<Models.Asignatura>();
                        _connection.CreateTable<Models.Atraso>();
                        _connection.CreateTable<Models.CalificacionesRow>();
                        _connection.CreateTable<Models.CalificacionesPromedios2>();
                        _connection.CreateTable<Models.Castigos>();
                        _connection.CreateTable<Models.Colegio>();
                        _connection.CreateTable<Models.ColumnConfig>();
                        _connection.CreateTable<Models.Companeros>();
                        _connection.CreateTable<Models.Condicionalidad>();
                        _connection.CreateTable<Models.ConfigVisualizacionCalificaciones>();
                        _connection.CreateTable<Models.ConfigVisualizacionCompaneros>();
                        _connection.CreateTable<Models.ConfigVisualizacionConducta>();
                        _connection.CreateTable<Models.ConfigVisualizacionFotografias>();
                        _connection.CreateTable<Models.ConfigVisualizacionInformes>();
                        _connection.CreateTable<Models.ConfigVisualizacionProfesores>();
                        _connection.CreateTable<Models.ConfigVisualizacionComunicaciones>();
                        _connection.CreateTable<Models.ConfigVisualizacionObservaciones>();
                        _connection.CreateTable<Models.ConfigVisualizacionCobranza>();
                        _connection.CreateTable<Models.ConfigVisualizacionPagos>();
                        _connection.CreateTable<Models.ConfigVisualizacionAgenda>();
                        _connection.CreateTable<Models.ConfigVisualizacionDatosPersonales>();
                        _connection.CreateTable<Models.ConfigVisualizacionSalud>();
                        _connection.CreateTable<Models.ConfigVisualizacionHorario>();
                        _connection.CreateTable<Models.ConfigVisualizacionMapasDeAprendizaje>();
                        _connection.CreateTable<Models.EncabezadoConducta>();
                        _connection.CreateTable<Models.ConfigVisualizacionNovedades>();
                        _connection.CreateTable<Models.IdRelFamIdFamilia>();
                        _connection.CreateTable<Models.InasistenciaDiaria>();
                        _connection.CreateTable<Models.InasistenciaHoraAcumulada>();
                        _connection.CreateTable<Models.InasistenciaHoraDetalle>();
                        _connection.CreateTable<Models.Periodo>();
                        _connection.CreateTable<Models.ProfJefe>();
                        _connection.CreateTable<Models.RelFam>();
                        _connection.CreateTable<Models.Suspensiones>();
                        _connection.CreateTable<Models.Usuario>();
                        _connection.CreateTable<Models.VariablesSesion>();
                        _connection.CreateTable<Models.VariablesSesion2>();
                        _connection.CreateTable<Models.Informe>();
                        _connection.CreateTable<Models.Profesor>();
                        _connection.CreateTable<Models.IdAlumnoIdAsignatura>();
                        _connection.CreateTable<Models.Horario>();
                        _connection.CreateTable<Models.Resumen>();
                        _connection.CreateTable<Models.Subasignatura>();
                        _connection.CreateTable<Models.Estadistica>();
                        _connection.CreateTable<Models.CalificacionesUltimoAcceso>();
                        _connection.CreateTable<Models.Comunicacion>();
                        _connection.CreateTable<Models.ComunicacionAdjunto>();
                        _connection.CreateTable<Models.ComunicacionModuloAdjuntos>();
                        _connection.CreateTable<Models.Seccion>();
                        _connection.CreateTable<Models.SeccionSync>();
                        _connection.CreateTable<Models.Observacion>();
                        _connection.CreateTable<Models.ObservacionPj>();
                        _connection.CreateTable<Models.Meta>();
                        _connection.CreateTable<Models.Cobro>();
                        _connection.CreateTable<Models.Pago>();
                        _connection.CreateTable<Models.TaxDocument>();
                        // Unlike in getInstance, EventoAgenda has no guard here, so an error on it
                        // rolls back the whole list and reaches the caller.
                        _connection.CreateTable<Models.EventoAgenda>();
                        _connection.CreateTable<Models.VisitaEnfermeria>();
                        _connection.CreateTable<Models.ControlMedico>();
                        _connection.CreateTable<Models.PlanesDeClase>();
                        _connection.CreateTable<Models.ConfigPlanes>();
                        _connection.CreateTable<Models.Asignatura_Planes>();
                        _connection.CreateTable<Models.PlanesAdjuntos>();
                        _connection.CreateTable<Models.Calendario>();
                        _connection.CreateTable<Models.HorarioAlumno>();
                        _connection.CreateTable<Models.DefinicionHoraria>();
                        _connection.CreateTable<Models.ExtracurricularesActividad>();
                        _connection.CreateTable<Models.ExtracurricularCartActivity>();
                        _connection.CreateTable<Models.MaterialDocente>();
                        _connection.CreateTable<Models.ConfigVisualizacionMaterialDocente>();
                        _connection.CreateTable<Models.DatosPersonalesBasicos>();
                        _connection.CreateTable<Models.Prefijo>();
                        _connection.CreateTable<Models.Novedad>();
                        _connection.CreateTable<Models.Notificacion>();
                        _connection.CreateTable<Models.DispositivosAsociados>();
                        _connection.CreateTable<Models.Noticias>();
                        _connection.CreateTable<Models.ConfigVisualizacionNoticias>();
                        _connection.CreateTable<Models.VariablesGlobales>();
                        _connection.CreateTable<Models.AliasCalificaciones>();
                        _connection.CreateTable<Models.GoogleColegio>();
                        _connection.CreateTable<Models.SesionesDeClase>();
                        _connection.CreateTable<Models.ConfigVisualizacionSesionesDeClase>();
                        _connection.CreateTable<Models.TokenFenbetorAPI>();
                        _connection.CreateTable<Models.BeneficioColegio>();
                        _connection.CreateTable<Models.Beneficio>();
                        _connection.CreateTable<Models.ComunicacionCloud>();
                        _connection.CreateTable<Models.ComunicacionCloudAdjunto>();
                        _connection.CreateTable<Models.ComunicacionCloudHilo>();
                        _connection.CreateTable<Models.ComunicacionCloudDestinatario>();
                        _connection.CreateTable<Models.ConfigSchoolNetCloud>();
                        _connection.CreateTable<Models.ComunicacionCloudConfiguracion>();
                        _connection.CreateTable<Models.ActEscolarCloudConfiguracion>();
                        _connection.CreateTable<Models.EncuestaCovidCloudConfiguration>();
                        _connection.CreateTable<Models.AsignaturaMPA>();
                        _connection.CreateTable<Models.PeriodoMPA>();
                        _connection.CreateTable<Models.MapaMPA>();
                        _connection.CreateTable<Models.MapaAprendizajeCloudConfiguracion>();
                        _connection.CreateTable<Models.RetiroCloudConfiguracion>();
                        _connection.CreateTable<Models.Solicitud>();
                        _connection.CreateTable<Models.Autorizado>();
                        _connection.CreateTable<Models.AutorizadoTodo>();
                        _connection.CreateTable<Models.PersonaAutorizada>();
                        _connection.CreateTable<Models.EstadoAutorizado>();
                        _connection.CreateTable<Models.MotivoSolicitud>();
                        _connection.CreateTable<Models.Familiar>();
                        _connection.CreateTable<Models.Permiso>();
                        _connection.CreateTable<Models.Adjunto>();
                        _connection.CreateTable<Models.ProfJefeCloud>();
                        _connection.CreateTable<Models.FiltroAsignatura>();
                        _connection.CreateTable<Models.DatosActividades>();
                        _connection.CreateTable<Models.ActividadesEscolares>();
                        _connection.CreateTable<Models.AnioActividades>();
                        _connection.CreateTable<Models.OpcionesFiltro>();
                        _connection.CreateTable<Models.ActividadesEscolares>();
                        _connection.CreateTable<Models.ActividadEscolarDetalle>();
                        _connection.CreateTable<Models.AdjuntosActividadEscolarDetalle>();
                        _connection.CreateTable<Models.AdjuntosPropiosActividadEscolarDetalle>();
                        _connection.CreateTable<Models.IteracionesActividadEscolarDetalle>();
                        _connection.CreateTable<Models.AdjuntosIteracionesActividadEscolarDetalle>();
                        _connection.CreateTable<Models.Revision>();
                        _connection.CreateTable<Models.RevisionAdjunto>();
                        _connection.CreateTable<Models.RetirosCargaInicialConfig>();
                        _connection.CreateTable<Models.AlergiasDP>();
                        _connection.CreateTable<Models.ContactoEmergenciaDP>();
                        _connection.CreateTable<Models.EnfermedadesDP>();
                        _connection.CreateTable<Models.VacunaDP>();
                        _connection.CreateTable<Models.CampoDP>();
                        _connection.CreateTable<Models.CatalogosDP>();
                        _connection.CreateTable<Models.TratamientosDP>();
                    });
                    //Parche para inserción de prefijos
                    Models.Prefijo.LoadCsv();
                }
                catch (Exception ex)
                {
                    // This is also reached when Prefijo.LoadCsv fails after the transaction has
                    // committed. In that case the tables exist, but the exception still reaches
                    // the caller.
                    throw;
                }

            }
        }

        /// <summary>
        /// Drops EventoAgenda, then runs the full CreateTable list on a fresh regular connection.
        /// CreateTable adds new columns to the other tables and keeps their rows. EventoAgenda
        /// loses all its rows and is rebuilt from the current model. Errors are passed on to the
        /// caller.
        /// </summary>
        public static void updateDatabase()
        {
            // Follows the same close, wait and reopen sequence as createDatabase, but the reopen
            // uses GetConnection. Afterwards the shared connection is the regular one, even if
            // createDatabase had switched it before.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                var _database = scope.Resolve<ISQLite>();
                if (_database != null)
                {
                    _connection = _database.GetConnection();
                }
                try
                {
                    // If no ISQLite was resolved, _database is null. The reopen below then throws
                    // after the previous connection has already been closed, leaving _connection
                    // null for every holder of the instance.
                    _connection.Close();
                    _connection.Dispose();
                    _connection = null;

                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();

                    // Pauses the calling thread for 2000 ms between closing and reopening. The
                    // wait is synchronous, as in createDatabase.
                    Task.Delay(2000).Wait();

                    _connection = _database.GetConnection();

                    // DropTable runs outside the transaction, so its effect is committed at once.
                    // If the transaction below then fails, EventoAgenda stays dropped and this
                    // call does not recreate it. If the drop itself fails, the error is ignored,
                    // and the later CreateTable only adds missing columns and keeps the old rows.
                    try
                    {
                        _connection.DropTable<Models.EventoAgenda>();
                    }
                    catch (Exception ex)
                    {
                    }
                    // Rolled back as a whole on any error, except for the drop above, which has
                    // already been committed.
                    _connection.RunInTransaction(() =>
                    {

                        _connection.CreateTable<Models.Alumno>();
                        _connection.CreateTable<Models.Aplicacion>();
                        _connection.CreateTable<Models.Anotaciones>();
                        _connection.CreateTable<Models.Asignatura>();
                        _connection.CreateTable<Models.Atraso>();
                        _connection.CreateTable<Models.CalificacionesRow>();
                        _connection.CreateTable<Models.CalificacionesPromedios2>();
                        _connection.CreateTable<Models.Castigos>();
                        _connection.CreateTable<Models.Colegio>();
                        _connection.CreateTable<Models.ColumnConfig>();
                        _connection.CreateTable<Models.Companeros>();
                        _connection.CreateTable<Models.Condicionalidad>();
                        _connection.CreateTable<Models.ConfigVisualizacionCalificaciones>();
                        _connection.CreateTable<Models.ConfigVisualizacionCompaneros>();
                        _connection.CreateTable<Models.ConfigVisualizacionConducta>();
                        _connection.CreateTable<Models.ConfigVisualizacionFotografias>();
                        _connection.CreateTable<Models.ConfigVisualizacionInformes>();
                        _connection.CreateTable<Models.ConfigVisualizacionProfesores>();
                        _connection.CreateTable<Models.ConfigVisualizacionComunicaciones>();
                        _connection.CreateTable<Models.ConfigVisualizacionObservaciones>();
                        _connection.CreateTable<Models.ConfigVisualizacionCobranza>();
                        _connection.CreateTable<Models.ConfigVisualizacionPagos>();
                        _connection.CreateTable<Models.ConfigVisualizacionAgenda>();
                        _connection.CreateTable<Models.ConfigVisualizacionDatosPersonales>();
                        _connection.CreateTable<Models.ConfigVisualizacionSalud>();
                        _connection.CreateTable<Models.ConfigVisualizacionHorario>();
                        _connection.CreateTable<Models.ConfigVisualizacionMapasDeAprendizaje>();
                        _connection.CreateTable<Models.EncabezadoConducta>();
                        _connection.CreateTable<Models.ConfigVisualizacionNovedades>();
                        _connection.CreateTable<Models.IdRelFamIdFamilia>();
                        _connection.CreateTable<Models.InasistenciaDiaria>();
                        _connection.CreateTable<Models.InasistenciaHoraAcumulada>();
                        _connection.CreateTable<Models.InasistenciaHoraDetalle>();
                        _connection.CreateTable<Models.Periodo>();
                        _connection.CreateTable<Models.ProfJefe>();
                        _connection.CreateTable<Models.RelFam>();
                        _connection.CreateTable<Models.Suspensiones>();
                        _connection.CreateTable<Models.Usuario>();
                        _connection.CreateTable<Models.VariablesSesion>();
                        _connection.CreateTable<Models.VariablesSesion2>();
                        _connection.CreateTable<Models.Informe>();
                        _connection.CreateTable<Models.Profesor>();
                        _connection.CreateTable<Models.IdAlumnoIdAsignatura>();
                        _connection.CreateTable<Models.Horario>();
                        _connection.CreateTable<Models.Resumen>();
                        _connection.CreateTable<Models.Subasignatura>();
                        _connection.CreateTable<Models.Estadistica>();
                        _connection.CreateTable<Models.CalificacionesUltimoAcceso>();
                        _connection.CreateTable<Models.Comunicacion>();
                        _connection.CreateTable<Models.ComunicacionAdjunto>();
                        _connection.CreateTable<Models.ComunicacionModuloAdjuntos>();
                        _connection.CreateTable<Models.Seccion>();
                        _connection.CreateTable<Models.SeccionSync>();
                        _connection.CreateTable<Models.Observacion>();
                        _connection.CreateTable<Models.ObservacionPj>();
                        _connection.CreateTable<Models.Meta>();
                        _connection.CreateTable<Models.Cobro>();
                        _connection.CreateTable<Models.Pago>();
                        _connection.CreateTable<Models.TaxDocument>();
                        // Recreates EventoAgenda empty, with exactly the columns of the current
                        // model, because the drop above removed the old table and its rows.
                        _connection.CreateTable<Models.EventoAgenda>();
                        _connection.CreateTable<Models.VisitaEnfermeria>();
                        _connection.CreateTable<Models.ControlMedico>();
                        _connection.CreateTable<Models.PlanesDeClase>();
                        _connection.CreateTable<Models.ConfigPlanes>();
                        _connection.CreateTable<Models.Asignatura_Planes>();
                        _connection.CreateTable<Models.PlanesAdjuntos>();
                        _connection.CreateTable<Models.Calendario>();
                        _connection.CreateTable<Models.HorarioAlumno>();
                        _connection.CreateTable<Models.DefinicionHoraria>();
                        _connection.CreateTable<Models.ExtracurricularesActividad>();
                        _connection.CreateTable<Models.ExtracurricularCartActivity>();
                        _connection.CreateTable<Models.MaterialDocente>();
                        _connection.CreateTable<Models.ConfigVisualizacionMaterialDocente>();
                        _connection.CreateTable<Models.DatosPersonalesBasicos>();
                        _connection.CreateTable<Models.Prefijo>();
                        _connection.CreateTable<Models.Novedad>();
                        _connection.CreateTable<Models.Notificacion>();
                        _connection.CreateTable<Models.DispositivosAsociados>();
                        _connection.CreateTable<Models.Noticias>();
                        _connection.CreateTable<Models.ConfigVisualizacionNoticias>();
                        _connection.CreateTable<Models.VariablesGlobales>();
                        _connection.CreateTable<Models.AliasCalificaciones>();
                        _connection.CreateTable<Models.GoogleColegio>();
                        _connection.CreateTable<Models.SesionesDeClase>();
                        _connection.CreateTable<Models.ConfigVisualizacionSesionesDeClase>();
                        _connection.CreateTable<Models.TokenFenbetorAPI>();
                        _connection.CreateTable<Models.BeneficioColegio>();
                        _connection.CreateTable<Models.Beneficio>();
                        _connection.CreateTable<Models.ComunicacionCloud>();
                        _connection.CreateTable<Models.ComunicacionCloudAdjunto>();
                        _connection.CreateTable<Models.ComunicacionCloudHilo>();
                        _connection.CreateTable<Models.ComunicacionCloudDestinatario>();
                        _connection.CreateTable<Models.ConfigSchoolNetCloud>();
                        _connection.CreateTable<Models.ComunicacionCloudConfiguracion>();
                        _connection.CreateTable<Models.ActEscolarCloudConfiguracion>();
                        _connection.CreateTable<Models.EncuestaCovidCloudConfiguration>();
                        _connection.CreateTable<Models.AsignaturaMPA>();
                        _connection.CreateTable<Models.PeriodoMPA>();
                        _connection.CreateTable<Models.MapaMPA>();
                        _connection.CreateTable<Models.MapaAprendizajeCloudConfiguracion>();
                        _connection.CreateTable<Models.RetiroCloudConfiguracion>();
                        _connection.CreateTable<Models.Solicitud>();
                        _connection.CreateTable<Models.Autorizado>();
                        _connection.CreateTable<Models.AutorizadoTodo>();
                        _connection.CreateTable<Models.PersonaAutorizada>();
                        _connection.CreateTable<Models.EstadoAutorizado>();
                        _connection.CreateTable<Models.MotivoSolicitud>();
                        _connection.CreateTable<Models.Familiar>();
                        _connection.CreateTable<Models.Permiso>();
                        _connection.CreateTable<Models.Adjunto>();
                        _connection.CreateTable<Models.ProfJefeCloud>();
                        _connection.CreateTable<Models.FiltroAsignatura>();
                        _connection.CreateTable<Models.DatosActividades>();
                        _connection.CreateTable<Models.ActividadesEscolares>();
                        _connection.CreateTable<Models.AnioActividades>();
                        _connection.CreateTable<Models.OpcionesFiltro>();
                        _connection.CreateTable<Models.ActividadesEscolares>();
                        _connection.CreateTable<Models.ActividadEscolarDetalle>();
                        _connection.CreateTable<Models.AdjuntosActividadEscolarDetalle>();
                        _connection.CreateTable<Models.AdjuntosPropiosActividadEscolarDetalle>();
                        _connection.CreateTable<Models.IteracionesActividadEscolarDetalle>();
                        _connection.CreateTable<Models.AdjuntosIteracionesActividadEscolarDetalle>();
                        _connection.CreateTable<Models.Revision>();
                        _connection.CreateTable<Models.RevisionAdjunto>();
                        _connection.CreateTable<Models.AlergiasDP>();
                        _connection.CreateTable<Models.ContactoEmergenciaDP>();
                        _connection.CreateTable<Models.EnfermedadesDP>();
                        _connection.CreateTable<Models.VacunaDP>();
                        _connection.CreateTable<Models.CampoDP>();
                        _connection.CreateTable<Models.CatalogosDP>();
                        _connection.CreateTable<Models.TratamientosDP>();
                        // Last table of the list. Prefijo.LoadCsv runs after the commit here too,
                        // so an error from it reaches the caller with the schema already migrated.
                        _connection.CreateTable<Models.RetirosCargaInicialConfig>();
                    });
                    //Parche para inserción de prefijos
                    Models.Prefijo.LoadCsv();
                }
                catch (Exception ex)
                {
                    throw;
                }

            }
        }

        /// <summary>
        /// Clears all sync state by dropping and recreating SeccionSync, which leaves the table
        /// empty with the current columns. No other table is touched. Errors are passed on to the
        /// caller.
        /// </summary>
        public static void resetSeccionesSync()
        {
            // Uses the same close-and-reopen sequence as updateDatabase, with a 1000 ms pause
            // instead of 2000 ms.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                var _database = scope.Resolve<ISQLite>();
                if (_database != null)
                {
                    _connection = _database.GetConnection();
                }
                try
                {
                    // This runs even when this call resolved no ISQLite. The close then applies to
                    // the field's previous value: if that value is null, the call throws here; if
                    // not, the reopen below throws.
                    _connection.Close();
                    _connection.Dispose();
                    _connection = null;

                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();

                    Task.Delay(1000).Wait();

                    _connection = _database.GetConnection();
                    // Drop and create share one transaction, so on failure the old SeccionSync and
                    // its rows remain. No Prefijo load follows, since no other table changes.
                    _connection.RunInTransaction(() =>
                    {
                        // DropTable in the sqlite-net library issues DROP TABLE IF EXISTS, so a
                        // missing SeccionSync does not fail the transaction, and the create then
                        // makes it fresh.
                        _connection.DropTable<Models.SeccionSync>();
                        _connection.CreateTable<Models.SeccionSync>();
                    });
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }


        /// <summary>
        /// Drops every table in one transaction. It does not recreate them and does not clear the
        /// singleton. A cached instance stays set, so getInstance will not recreate the tables.
        /// createDatabase or updateDatabase must run before the tables are used again, or
        /// deleteInstance followed by getInstance. Errors are passed on to the caller.
        /// </summary>
        public static void deleteTables()
        {
            // Replaces the shared connection like the other maintenance methods. Callers holding
            // the connection from before end up with a closed, disposed object.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                var _database = scope.Resolve<ISQLite>();
                if (_database != null)
                {
                    _connection = _database.GetConnection();
                }
                try
                {
                    _connection.Close();
                    _connection.Dispose();
                    _connection = null;

                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();

                    // Pauses the calling thread for 2000 ms before reopening.
                    Task.Delay(2000).Wait();

                    // Reopens the regular connection, so after this call getConnection returns it,
                    // even if createDatabase had switched to the account-switch connection.
                    _connection = _database.GetConnection();
                    // A failure on any single drop rolls back all the others, so the database
                    // either keeps every table or has none of these tables. Prefijo's rows go with
                    // its table and are not reloaded here.
                    _connection.RunInTransaction(() =>
                    {
                        // DropTable issues DROP TABLE IF EXISTS, so a table that is already
                        // missing does not make the transaction fail or stop the list.
                        _connection.DropTable<Models.Alumno>();
                        _connection.DropTable<Models.Aplicacion>();
                        _connection.DropTable<Models.Anotaciones>();
                        _connection.DropTable<Models.Asignatura>();
                        _connection.DropTable<Models.Atraso>();
                        _connection.DropTable<Models.CalificacionesRow>();
                        _connection.DropTable<Models.CalificacionesPromedios2>();
                        _connection.DropTable<Models.Castigos>();
                        _connection.DropTable<Models.Colegio>();
                        _connection.DropTable<Models.ColumnConfig>();
                        _connection.DropTable<Models.Companeros>();
                        _connection.DropTable<Models.Condicionalidad>();
                        _connection.DropTable<Models.ConfigVisualizacionCalificaciones>();
                        _connection.DropTable<Models.ConfigVisualizacionCompaneros>();
                        _connection.DropTable<Models.ConfigVisualizacionConducta>();
                        _connection.DropTable<Models.ConfigVisualizacionFotografias>();
                        _connection.DropTable<Models.ConfigVisualizacionInformes>();
                        _connection.DropTable<Models.ConfigVisualizacionProfesores>();
                        _connection.DropTable<Models.ConfigVisualizacionComunicaciones>();
                        _connection.DropTable<Models.ConfigVisualizacionObservaciones>();
                        _connection.DropTable<Models.ConfigVisualizacionCobranza>();
                        _connection.DropTable<Models.ConfigVisualizacionPagos>();
                        _connection.DropTable<Models.ConfigVisualizacionAgenda>();
                        _connection.DropTable<Models.ConfigVisualizacionDatosPersonales>();
                        _connection.DropTable<Models.ConfigVisualizacionSalud>();
                        _connection.DropTable<Models.ConfigVisualizacionHorario>();
                        _connection.DropTable<Models.ConfigVisualizacionMapasDeAprendizaje>();
                        _connection.DropTable<Models.EncabezadoConducta>();
                        _connection.DropTable<Models.ConfigVisualizacionNovedades>();
                        _connection.DropTable<Models.IdRelFamIdFamilia>();
                        _connection.DropTable<Models.InasistenciaDiaria>();
                        _connection.DropTable<Models.InasistenciaHoraAcumulada>();
                        _connection.DropTable<Models.InasistenciaHoraDetalle>();
                        _connection.DropTable<Models.Periodo>();
                        _connection.DropTable<Models.ProfJefe>();
                        _connection.DropTable<Models.RelFam>();
                        _connection.DropTable<Models.Suspensiones>();
                        _connection.DropTable<Models.Usuario>();
                        _connection.DropTable<Models.VariablesSesion>();
                        _connection.DropTable<Models.VariablesSesion2>();
                        _connection.DropTable<Models.Informe>();
                        _connection.DropTable<Models.Profesor>();
                        _connection.DropTable<Models.IdAlumnoIdAsignatura>();
                        _connection.DropTable<Models.Horario>();
                        _connection.DropTable<Models.Resumen>();
                        _connection.DropTable<Models.Subasignatura>();
                        _connection.DropTable<Models.Estadistica>();
                        _connection.DropTable<Models.CalificacionesUltimoAcceso>();
                        _connection.DropTable<Models.Comunicacion>();
                        _connection.DropTable<Models.ComunicacionAdjunto>();
                        _connection.DropTable<Models.ComunicacionModuloAdjuntos>();
                        _connection.DropTable<Models.Seccion>();
                        _connection.DropTable<Models.SeccionSync>();
                        _connection.DropTable<Models.Observacion>();
                        _connection.DropTable<Models.ObservacionPj>();
                        _connection.DropTable<Models.Meta>();
                        _connection.DropTable<Models.Cobro>();
                        _connection.DropTable<Models.Pago>();
                        _connection.DropTable<Models.TaxDocument>();
                        _connection.DropTable<Models.EventoAgenda>();
                        _connection.DropTable<Models.VisitaEnfermeria>();
                        _connection.DropTable<Models.ControlMedico>();
                        _connection.DropTable<Models.PlanesDeClase>();
                        _connection.DropTable<Models.ConfigPlanes>();
                        _connection.DropTable<Models.Asignatura_Planes>();
                        _connection.DropTable<Models.PlanesAdjuntos>();
                        _connection.DropTable<Models.Calendario>();
                        _connection.DropTable<Models.HorarioAlumno>();
                        _connection.DropTable<Models.DefinicionHoraria>();
                        _connection.DropTable<Models.ExtracurricularesActividad>();
                        _connection.DropTable<Models.ExtracurricularCartActivity>();
                        _connection.DropTable<Models.MaterialDocente>();
                        _connection.DropTable<Models.ConfigVisualizacionMaterialDocente>();
                        _connection.DropTable<Models.DatosPersonalesBasicos>();
                        _connection.DropTable<Models.Prefijo>();
                        _connection.DropTable<Models.Novedad>();
                        _connection.DropTable<Models.Notificacion>();
                        _connection.DropTable<Models.DispositivosAsociados>();
                        _connection.DropTable<Models.Noticias>();
                        _connection.DropTable<Models.ConfigVisualizacionNoticias>();
                        _connection.DropTable<Models.VariablesGlobales>();
                        _connection.DropTable<Models.AliasCalificaciones>();
                        _connection.DropTable<Models.GoogleColegio>();
                        _connection.DropTable<Models.SesionesDeClase>();
                        _connection.DropTable<Models.ConfigVisualizacionSesionesDeClase>();
                        _connection.DropTable<Models.TokenFenbetorAPI>();
                        _connection.DropTable<Models.BeneficioColegio>();
                        _connection.DropTable<Models.Beneficio>();
                        _connection.DropTable<Models.ComunicacionCloud>();
                        _connection.DropTable<Models.ComunicacionCloudAdjunto>();
                        _connection.DropTable<Models.ComunicacionCloudHilo>();
                        _connection.DropTable<Models.ComunicacionCloudDestinatario>();
                        _connection.DropTable<Models.ConfigSchoolNetCloud>();
                        _connection.DropTable<Models.ComunicacionCloudConfiguracion>();
                        _connection.DropTable<Models.ActEscolarCloudConfiguracion>();
                        _connection.DropTable<Models.EncuestaCovidCloudConfiguration>();
                        _connection.DropTable<Models.AsignaturaMPA>();
                        _connection.DropTable<Models.PeriodoMPA>();
                        _connection.DropTable<Models.MapaMPA>();
                        _connection.DropTable<Models.MapaAprendizajeCloudConfiguracion>();
                        _connection.DropTable<Models.RetiroCloudConfiguracion>();
                        _connection.DropTable<Models.Solicitud>();
                        _connection.DropTable<Models.Autorizado>();
                        _connection.DropTable<Models.AutorizadoTodo>();
                        _connection.DropTable<Models.PersonaAutorizada>();
                        _connection.DropTable<Models.EstadoAutorizado>();
                        _connection.DropTable<Models.MotivoSolicitud>();
                        _connection.DropTable<Models.Familiar>();
                        _connection.DropTable<Models.Permiso>();
                        _connection.DropTable<Models.Adjunto>();
                        _connection.DropTable<Models.ProfJefeCloud>();
                        _connection.DropTable<Models.FiltroAsignatura>();
                        _connection.DropTable<Models.DatosActividades>();
                        _connection.DropTable<Models.ActividadesEscolares>();
                        _connection.DropTable<Models.AnioActividades>();
                        _connection.DropTable<Models.OpcionesFiltro>();
                        _connection.DropTable<Models.ActividadesEscolares>();
                        _connection.DropTable<Models.ActividadEscolarDetalle>();
                        _connection.DropTable<Models.AdjuntosActividadEscolarDetalle>();
                        _connection.DropTable<Models.AdjuntosPropiosActividadEscolarDetalle>();
                        _connection.DropTable<Models.IteracionesActividadEscolarDetalle>();
                        _connection.DropTable<Models.AdjuntosIteracionesActividadEscolarDetalle>();
                        _connection.DropTable<Models.Revision>();
                        _connection.DropTable<Models.RevisionAdjunto>();
                        _connection.DropTable<Models.RetirosCargaInicialConfig>();
                        _connection.DropTable<Models.AlergiasDP>();
                        _connection.DropTable<Models.ContactoEmergenciaDP>();
                        _connection.DropTable<Models.EnfermedadesDP>();
                        _connection.DropTable<Models.VacunaDP>();
                        _connection.DropTable<Models.CampoDP>();
                        _connection.DropTable<Models.CatalogosDP>();
                        _connection.DropTable<Models.TratamientosDP>();
                    });
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// An instance method, but it acts on the static shared connection and replaces it, just
        /// like the static methods. It empties ExtracurricularesActividad by dropping and
        /// recreating it with the current columns. Errors are passed on to the caller.
        /// </summary>
        public void recreateExtActivitiesTable()
        {
            // Resolves its own ISQLite each time. Like the static methods, it can run without any
            // table list being rerun.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                var _database = scope.Resolve<ISQLite>();
                if (_database != null)
                {
                    _connection = _database.GetConnection();
                }
                try
                {
                    // Closes the connection that GetConnection just returned. The CreateTable
                    // lists are not rerun, so every table except ExtracurricularesActividad keeps
                    // its rows and its columns.
                    _connection.Close();
                    _connection.Dispose();
                    _connection = null;

                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();

                    // Pauses the calling thread for 1000 ms, as in resetSeccionesSync.
                    Task.Delay(1000).Wait();

                    _connection = _database.GetConnection();
                    // Drop and create run in one transaction. If the create fails, the rollback
                    // restores the old table with its rows, and the exception reaches the caller.
                    _connection.RunInTransaction(() =>
                    {
                        _connection.DropTable<Models.ExtracurricularesActividad>();
                        _connection.CreateTable<Models.ExtracurricularesActividad>();
                    });
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
    }
}
