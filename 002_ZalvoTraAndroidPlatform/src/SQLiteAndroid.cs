/*
 * Manages the app's local SQLite database file in the Android personal folder and the user's
 * downloaded documents. It opens connections to the primary file, switches to a secondary file
 * during an account change, renames the primary to the secondary name, deletes the secondary file,
 * drops every mapped table and removes a documents folder on external storage. Each method
 * rebuilds its own paths from the personal folder, so the two file names used in GetConnection,
 * GetConnectionCambioCuenta, renameDB and deleteDB must stay in step. deleteTables keeps its
 * connection in a static field, so it is shared by every instance.
 */
using System;
using System.IO;
using Environment = System.Environment;

using Autofac;

using ZalvoTra.DAL;

using SQLite;

namespace ZalvoTra.AndroidPlatform
{
    public class SQLiteAndroid : ISQLite
    {
        private static SNMobileDatabase instance;
        private static object _locker;
        /// <summary>
        /// Static, so the connection opened by deleteTables stays referenced after that method
        /// returns and is shared by every instance of this class.
        /// </summary>
        private static SQLiteConnection _connection;

        public SQLiteAndroid()
        {

        }

        /// <summary>
        /// Opens a new connection to the primary file on each call, with nothing cached, so the
        /// caller owns and must dispose what it gets. For a personal folder P, the path is P
        /// combined with SNMobileSQLite.db3.
        /// </summary>
        public SQLiteConnection GetConnection()
        {
            var sqliteFilename = "SNMobileSQLite.db3";
            // Environment here is System.Environment, through the alias at the top of the file,
            // and not the Android.OS.Environment that ClearUserDocuments names in full.
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal); // Path de documentos
            var path = Path.Combine(documentsPath, sqliteFilename);
            Console.WriteLine("PATH______" + path);
            bool exists = File.Exists(path);
            SQLiteConnection myconn = new SQLiteConnection(path);
            // Create the connection
            return myconn;
        }

        /// <summary>
        /// When paired with renameDB, the primary file has already been moved to the secondary
        /// name, so the primary no longer exists and this call creates a fresh, empty primary file.
        /// The renamed data is only opened while a primary file is present.
        /// </summary>
        public SQLiteConnection GetConnectionCambioCuenta()
        {
            SQLiteConnection myconn;
            var sqliteFilename = "SNMobileSQLite.db3";
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal); // Path de documentos
            var path = Path.Combine(documentsPath, sqliteFilename);
            var sqliteFilenameNew = "SNMobileSQLite2.db3";
            var path2 = Path.Combine(documentsPath, sqliteFilenameNew);
            Console.WriteLine("PATH______" + path);
            Console.WriteLine("PATH2______" + path2);
            // When the primary file exists, the connection goes to the secondary file instead, so
            // the new account's data never mixes with the old one; if the primary is missing, the
            // primary path is reused and created. The secondary is opened with ReadWrite only, so
            // opening fails if that file does not already exist.
            if (File.Exists(path))
            {
                myconn = new SQLiteConnection(path2, SQLiteOpenFlags.ReadWrite);
            }
            else
            {
                myconn = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
            }
            return myconn;
        }

        /// <summary>
        /// Moves the primary file to the secondary name in the same directory, so later code sees
        /// it at the path that GetConnectionCambioCuenta and deleteDB use. When there is no primary
        /// file, it does nothing and raises no error. The numbered console lines trace how far the
        /// method got.
        /// </summary>
        public void renameDB()
        {
            Console.WriteLine("renameDB 1");
            var sqliteFilename = "SNMobileSQLite.db3";
            var sqliteFilenameNew = "SNMobileSQLite2.db3";
            Console.WriteLine("renameDB 2");
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal); // Path de documentos
            Console.WriteLine("renameDB 3");
            var path = Path.Combine(documentsPath, sqliteFilename);
            Console.WriteLine("renameDB 4");
            if (File.Exists(path))
            {
                Console.WriteLine("renameDB 5");
                FileInfo fi = new FileInfo(path);
                Console.WriteLine("renameDB 6");
                Console.WriteLine(fi.Directory.FullName);
                Console.WriteLine(sqliteFilenameNew);
                // The one-argument FileInfo.MoveTo throws if a file with the secondary name
                // already exists, and nothing here catches that exception, so the caller receives
                // it.
                fi.MoveTo(Path.Combine(fi.Directory.FullName, sqliteFilenameNew));
                Console.WriteLine("renameDB 7");
            }
            Console.WriteLine("renameDB 8");
        }

        /// <summary>
        /// Removes only the secondary file, never the primary one. It returns true when a file was
        /// deleted and false when no secondary file existed. An exception from File.Delete reaches
        /// the caller rather than being turned into false.
        /// </summary>
        public bool deleteDB()
        {
            var sqliteFilename = "SNMobileSQLite2.db3";
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal); // Path de documentos
            var path = Path.Combine(documentsPath, sqliteFilename);
            if (File.Exists(path))
            {
                File.Delete(path);
                Console.WriteLine("BD borrada");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the schema by dropping one table per mapped type, in the order listed, on a
        /// connection from the container's ISQLite service. It returns true after the last drop.
        /// Any exception stops the sequence, so tables already dropped stay dropped, the remaining
        /// ones stay in place, and the method returns false.
        /// </summary>
        public bool deleteTables()
        {
            try
            {
                // The lifetime scope is disposed at the end of this block, but the connection
                // survives because it is stored in the static field. It is not closed by this
                // method.
                using (var scope = AppContainer.Container.BeginLifetimeScope())
                {
                    var service = scope.Resolve<ISQLite>();
                    if (service != null)
                    {
                        // If the registered ISQLite is this Android class, this is GetConnection
                        // above, so the primary file is cleared, not the secondary one.
                        _connection = service.GetConnection();
                    }
                }
                // sqlite-net's DropTable uses DROP TABLE IF EXISTS, so a table that was never
                // created does not throw. Any mapped type left out of this list keeps its table
                // and its rows.
                _connection.DropTable<Alumno>();
                _connection.DropTable<Aplicacion>();
                _connection.DropTable<Anotaciones>();
                _connection.DropTable<Asignatura>();
                _connection.DropTable<Atraso>();
                _connection.DropTable<CalificacionesRow>();
                _connection.DropTable<CalificacionesPromedios2>();
                _connection.DropTable<Castigos>();
                _connection.DropTable<Colegio>();
                _connection.DropTable<ColumnConfig>();
                _connection.DropTable<Companeros>();
                _connection.DropTable<Condicionalidad>();
                _connection.DropTable<ConfigVisualizacionCalificaciones>();
                _connection.DropTable<ConfigVisualizacionCompaneros>();
                _connection.DropTable<ConfigVisualizacionConducta>();
                _connection.DropTable<ConfigVisualizacionFotografias>();
                _connection.DropTable<ConfigVisualizacionInformes>();
                _connection.DropTable<ConfigVisualizacionProfesores>();
                _connection.DropTable<ConfigVisualizacionComunicaciones>();
                _connection.DropTable<ConfigVisualizacionObservaciones>();
                _connection.DropTable<ConfigVisualizacionCobranza>();
                _connection.DropTable<ConfigVisualizacionPagos>();
                _connection.DropTable<ConfigVisualizacionAgenda>();
                _connection.DropTable<ConfigVisualizacionSalud>();
                _connection.DropTable<ConfigVisualizacionHorario>();
                _connection.DropTable<EncabezadoConducta>();
                _connection.DropTable<ConfigVisualizacionNovedades>();
                _connection.DropTable<IdRelFamIdFamilia>();
                _connection.DropTable<InasistenciaDiaria>();
                _connection.DropTable<InasistenciaHoraAcumulada>();
                _connection.DropTable<InasistenciaHoraDetalle>();
                _connection.DropTable<Periodo>();
                _connection.DropTable<ProfJefe>();
                _connection.DropTable<RelFam>();
                _connection.DropTable<Suspensiones>();
                _connection.DropTable<Usuario>();
                _connection.DropTable<VariablesSesion>();
                _connection.DropTable<VariablesSesion2>();
                _connection.DropTable<Informe>();
                _connection.DropTable<Profesor>();
                _connection.DropTable<IdAlumnoIdAsignatura>();
                // Fully qualified, so the type from the ZalvoTra namespace is the one whose table
                // is dropped.
                _connection.DropTable<ZalvoTra.Horario>();
                _connection.DropTable<Resumen>();
                _connection.DropTable<Subasignatura>();
                _connection.DropTable<Estadistica>();
                _connection.DropTable<CalificacionesUltimoAcceso>();
                _connection.DropTable<Comunicacion>();
                _connection.DropTable<ComunicacionAdjunto>();
                _connection.DropTable<ComunicacionModuloAdjuntos>();
                _connection.DropTable<Seccion>();
                _connection.DropTable<SeccionSync>();
                _connection.DropTable<Observacion>();
                _connection.DropTable<ObservacionPj>();
                _connection.DropTable<Meta>();
                _connection.DropTable<Cobro>();
                _connection.DropTable<Pago>();
                _connection.DropTable<TaxDocument>();
                _connection.DropTable<EventoAgenda>();
                _connection.DropTable<VisitaEnfermeria>();
                _connection.DropTable<ControlMedico>();
                
                // Class-plan tables and the groups below are dropped after the core tables. A new
                // table type must be added here for the reset to clear it.
                _connection.DropTable<PlanesDeClase>();
                _connection.DropTable<ConfigPlanes>();
                _connection.DropTable<Asignatura_Planes>();
                _connection.DropTable<PlanesAdjuntos>();
                
                _connection.DropTable<Calendario>();

                _connection.DropTable<HorarioAlumno>();

                _connection.DropTable<DefinicionHoraria>();

                _connection.DropTable<ExtracurricularesActividad>();

                _connection.DropTable<ZalvoTra.MaterialDocente>();
                _connection.DropTable<ConfigVisualizacionMaterialDocente>();

                _connection.DropTable<SesionesDeClase>();
                _connection.DropTable<ConfigVisualizacionSesionesDeClase>();

                _connection.DropTable<DatosPersonalesBasicos>();
                _connection.DropTable<Prefijo>();

                _connection.DropTable<Novedad>();

                _connection.DropTable<Notificacion>();
                _connection.DropTable<DispositivosAsociados>();

                _connection.DropTable<ZalvoTra.Noticias>();
                _connection.DropTable<ConfigVisualizacionNoticias>();
                _connection.DropTable<AliasCalificaciones>();

                _connection.DropTable<GoogleColegio>();
                _connection.DropTable<TokenFenbetorAPI>();
                _connection.DropTable<BeneficioColegio>();
                _connection.DropTable<Beneficio>();

                _connection.DropTable<ComunicacionCloudConfiguracion>();

                _connection.DropTable<ActEscolarCloudConfiguracion>();

                // Reached only if every drop above succeeded.
                return true;

            }
            catch (Exception e)
            {

                // The exception's full text is logged, and the false return is the only signal the
                // caller gets.
                Console.WriteLine("Error en borrado de tablas: " + e);
                return false;
            }

        }

        /// <summary>
        /// Deletes the documents folder, and everything inside it, under the external storage root.
        /// It returns true only when the folder existed and Directory.Delete finished without an
        /// exception.
        /// </summary>
        public bool ClearUserDocuments()
        {
            // Android.OS.Environment is named in full because the file's Environment alias points
            // to System.Environment.
            var path = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            path = Path.Combine(path, "Schoolnet");
            Console.WriteLine("ClearUserDocuments:: Path:" + path);
            bool bOut;
            if (Directory.Exists(path))
            {
                try
                {
                    // Recursive delete; if it throws partway through, some files may already be
                    // gone even though false is returned.
                    Directory.Delete(path, true);
                    bOut = true;
                }

                catch (Exception)
                {
                    Console.WriteLine("No fue posible eliminar la carpeta SchoolNet");
                    bOut = false;
                }
            }
            else
            {
                // A missing folder also yields false, so callers cannot tell "nothing to delete"
                // from "deletion failed".
                return false;
            }
            return bOut;
        }
    }
}
