/*
 * Each test opens one DAO, empties the table it uses, writes a few rows and checks what reading
 * them back gives: replacing a row with the same key, keeping only the last seen mark, ordering
 * newest first, and marking as read only for the matching person. The static constructor runs once
 * for the class, so every test shares one database file, which is why each clears its table first.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZalvoTra.AndroidPlatform;
using ZalvoTra.DAL;

namespace ZalvoTra.Tests
{
    /// <summary>
    /// The DAOs written for the grades and cloud communications, and those of the notifications and communications, on a temporary
    /// SQLite file opened through the app's own container and ISQLite implementation.
    /// </summary>
    public class DaoTests
    {
        static DaoTests()
        {
            // A GUID-named folder, so rows from earlier runs can't show up.
            string carpeta = Path.Combine(Path.GetTempPath(), "zalvotra-dao-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(carpeta);
            // Set before the container is created, so anything reading it from then on sees the
            // temporary folder.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", carpeta);
            AppContainer.Container = new Setup().CreateContainer();
        }

        [Fact]
        public void Calificaciones_UnaFilaPorAsignaturaYUnaMarcaDeVisto()
        {
            var dao = new CalificacionesDao();
            dao.deleteByPeriodo(1);
            dao.insert(new CalificacionesRow { IdAlumno = 7, Periodo = 1, TipoCalificacion = "P", IdAsignatura = 3, Parcial1 = "5.0" });
            // Same student, period, type and subject as the row above, so the second write
            // replaces it and getCalificaciones returns one row holding 6.5.
            dao.insertOrReplaceCalificacionesRow(new CalificacionesRow { IdAlumno = 7, Periodo = 1, TipoCalificacion = "P", IdAsignatura = 3, Parcial1 = "6.5" });
            dao.updateSeenAt(new CalificacionesUltimoAcceso { IdAlumno = 7, Periodo = 1, TipoCalificacion = "P", IdAsignatura = 3, SeenAt = "a" });
            // Two marks on the same key: getLastSeen returns the later one, b.
            dao.updateSeenAt(new CalificacionesUltimoAcceso { IdAlumno = 7, Periodo = 1, TipoCalificacion = "P", IdAsignatura = 3, SeenAt = "b" });

            var filas = dao.getCalificaciones(7, 1);
            Assert.Single(filas);
            Assert.Equal("6.5", filas[0].Parcial1);
            Assert.Equal("b", dao.getLastSeen(7, 3, 1, "P").SeenAt);
            // No row matches these arguments, so the lookup returns null.
            Assert.Null(dao.getCalificacion(7, 2, "P", 3));
        }

        [Fact]
        public void ComunicacionesCloud_LaMasNuevaPrimeroYMarcaLeida()
        {
            var dao = new ComunicacionCloudDAO();
            dao.deleteAllComunicacionesCloud();
            dao.insert(new ComunicacionCloud { uuid_comunicacion = "u1", IdPersona = 5, TipoUsuario = 1, fecha = "2026-11-02 10:00:00", sin_leer = 1 });
            dao.insert(new ComunicacionCloud { uuid_comunicacion = "u2", IdPersona = 5, TipoUsuario = 1, fecha = "2026-12-01 10:00:00", sin_leer = 1 });
            // u3 belongs to another person and must not appear in person 5's list.
            dao.insert(new ComunicacionCloud { uuid_comunicacion = "u3", IdPersona = 6, TipoUsuario = 1, fecha = "2026-12-05 10:00:00" });

            dao.marcarComoLeida("u1", 5, 1);

            var lista = dao.getByPersona(5, 1);
            // u2 has the later fecha and comes first; only u1, marked above, reads as leido.
            Assert.Equal(new[] { "u2", "u1" }, lista.ConvertAll(c => c.uuid_comunicacion));
            Assert.True(lista[1].leido);
            Assert.False(lista[0].leido);
        }

        [Fact]
        public void Notificaciones_LaMismaDosVecesQuedaUnaVezConLoUltimo()
        {
            var dao = new NotificacionDao();
            dao.deleteAllNotificaciones();
            dao.InsertOrUpdateNotificacion(new Notificacion { Id = "n1", Mensaje = "Nueva nota" });
            // Same Id, so the second call updates the existing row instead of adding one.
            dao.InsertOrUpdateNotificacion(new Notificacion { Id = "n1", Mensaje = "Nota corregida" });

            var lista = dao.getNotificaciones();
            Assert.Single(lista);
            Assert.Equal("Nota corregida", lista[0].Mensaje);
        }

        [Fact]
        public void Notificaciones_MarcarComoNotificadaQuitaSoloSuMarcaPendiente()
        {
            var dao = new NotificacionDao();
            dao.deleteAllNotificaciones();
            dao.InsertOrUpdateNotificacion(new Notificacion { Id = "n1", PendienteDeNotificar = true });
            dao.InsertOrUpdateNotificacion(new Notificacion { Id = "n2", PendienteDeNotificar = true });

            // The row is found by Id, so n2 keeps its pending flag; sorting by Id fixes the order
            // n1, n2 for the comparison.
            dao.MarcarComoNotificada(new Notificacion { Id = "n1", PendienteDeNotificar = false });

            Assert.Equal(new[] { false, true }, dao.getNotificaciones().OrderBy(n => n.Id).Select(n => n.PendienteDeNotificar));
        }

        [Fact]
        public void Comunicaciones_LeidaPorIdDeTextoSoloParaEsaPersona()
        {
            var dao = new ComunicacionesDAO();
            dao.deleteAll();
            dao.insert(new Comunicacion { IdComunicacionString = "c1", IdPersona = 5, TipoUsuario = 1, Estado = 1 });
            // Same text id for two people; marking it read for person 5 changes Estado from 1 to 2
            // on that row only.
            dao.insert(new Comunicacion { IdComunicacionString = "c1", IdPersona = 6, TipoUsuario = 1, Estado = 1 });

            dao.marcarComoLeida("c1", 5, 1);

            Assert.Equal(new[] { 2, 1 }, dao.get().OrderBy(c => c.IdPersona).Select(c => c.Estado));
        }
    }
}
