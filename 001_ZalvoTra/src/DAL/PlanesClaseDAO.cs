/*
 * Data access for PlanesDeClase, Asignatura_Planes, PlanesAdjuntos and ConfigPlanes, plus inserts
 * and deletes for a few other tables. The raw SQL queries join plans to Alumno on Idalumno and to
 * ConfigPlanes on the student's NivelNumero, so they return plan rows only when that level's
 * config has publicar = 1. The LINQ queries read single tables. Methods that use SQL strings build
 * them outside the lock and hold the shared lock only while the connection runs them.
 */
using System;
using System.Collections.Generic;
using ZalvoTra.DAL;
using System.Linq;

namespace ZalvoTra.DAL
{
    public class PlanesClaseDAO
    {
        SQLite.SQLiteConnection conn;
        object locker;
        public PlanesClaseDAO()
        {
            SNMobileDatabase SNMOBILE_DB = SNMobileDatabase.getInstance(1);

            conn = SNMOBILE_DB.getConnection();
            locker = SNMOBILE_DB.getLocker();
        }
        //Creacion de plan de clases
        public int insertPlanes(PlanesDeClase planes)
        {
            lock (locker)
            {
                return this.conn.InsertOrReplace(planes);
            }
        }
        public List<PlanesDeClase> getAll()
        {
            lock (locker)
            {
                return this.conn.Table<PlanesDeClase>().ToList();
            }
        }
        //Creacion de Asignarturas de los planes de clases
        public int insertAsigPlanes(Asignatura_Planes asig)
        {
            lock (locker)
            {
                return this.conn.InsertOrReplace(asig);
            }
        }
        public List<PlanesDeClase> getAsignaturas()
        {
            // Rows survive the inner joins only when the plan's student exists in Alumno and a
            // ConfigPlanes row for that student's NivelNumero has publicar = 1. Example: a student
            // at level 3 with three plans shows those plans only if the level 3 config is
            // published; otherwise none appear. Results come oldest first by created_at.
            string query = "select pc.* from PlanesDeClase pc inner join Alumno a on pc.Idalumno = a.Id " + "inner join ConfigPlanes config on a.NivelNumero = config.Nivel " + "where config.publicar = 1 ORDER BY pc.created_at ASC;";

            lock (locker)
            {

                return this.conn.Query<PlanesDeClase>(query);
            }
        }
        public List<PlanesDeClase> getPlanesDeClase(int idAsignaturaPlanes)
        {
            // Same joins and publishing filter as getAsignaturas(), narrowed to one subject
            // through the ? placeholder, which sqlite-net binds to idAsignaturaPlanes.
            string query = "select pc.* from PlanesDeClase pc inner join Alumno a on pc.Idalumno = a.Id inner join ConfigPlanes config on a.NivelNumero = config.Nivel where config.publicar = 1 AND pc.idasignatura = ? ORDER BY pc.created_at ASC;";

            lock (locker)
            {

                return this.conn.Query<PlanesDeClase>(query, idAsignaturaPlanes);
            }
        }
        /// <summary>
        /// Uses the same joins and filters as getPlanesDeClase, so for a given subject the count
        /// equals that list's length; the ORDER BY does not change a count.
        /// </summary>
        public int getCountPlanes(int idAsignaturaPlanes)
        {
            // The query yields a single count column, read as a number.
            string query = "select count(*) from PlanesDeClase pc inner join Alumno a on pc.Idalumno = a.Id inner join ConfigPlanes config on a.NivelNumero = config.Nivel where config.publicar = 1 AND pc.idasignatura = ? ORDER BY pc.created_at ASC;";

            lock (locker)
            {

                return this.conn.ExecuteScalar<int>(query, idAsignaturaPlanes);
            }
        }
        public List<Asignatura_Planes> getAsignaturaPlanes()
        {
            // Only nombreoficial and idasig are selected, so other Asignatura_Planes properties
            // keep their defaults; grouping by idasignatura gives one row per distinct
            // idasignatura value.
            string query = "Select ap.nombreoficial, ap.idasig FROM Asignatura_Planes ap Left join PlanesDeClase pc on pc.idasignatura = ap.idasig group by idasignatura;";
            lock (locker)
            {
                return this.conn.Query<Asignatura_Planes>(query);
            }
        }
        public List<PlanesAdjuntos> getAdjuntosPlanes()
        {
            String query = "select * from PlanesAdjuntos;";
            lock (locker)
            {
                return this.conn.Query<PlanesAdjuntos>(query);
            }
        }

        public List<Asignatura_Planes> getAsignaturaPlanes(int idAlumno)
        {
            // The WHERE on pc.idalumno drops subjects with no plan for that student, so the left
            // join behaves like an inner join here, and numero holds the student's plan count per
            // subject. Example: two plans in subject 5 and one in subject 8 give rows (5, numero
            // 2) and (8, numero 1).
            string query = "Select ap.nombreoficial, ap.idasig, count (*) as numero FROM Asignatura_Planes ap Left join PlanesDeClase pc on pc.idasignatura = ap.idasig where pc.idalumno = ? group by idasignatura;";
            lock (locker)
            {
                return this.conn.Query<Asignatura_Planes>(query, idAlumno);
            }
        }
        public List<PlanesDeClase> getAsignaturas(int idalumno)
        {
            lock (locker)
            {
                // Unlike the parameterless getAsignaturas, this reads PlanesDeClase alone and
                // applies no level or publicar filter; results are ordered by created_at
                // ascending.
                return this.conn.Table<PlanesDeClase>().Where(i => i.idalumno == idalumno).OrderBy(i => i.created_at).ToList<PlanesDeClase>();
            }
        }

        public bool deleteAllAnotaciones()
        {
            lock (locker)
            {
                // Clears the Anotaciones table, returning false when it was already empty.
                if (this.conn.DeleteAll<Anotaciones>() > 0) { return true; }
                return false;
            }
        }
        public int insertAsignatura(Asignatura item)
        {
            lock (locker)
            {
                return this.conn.InsertOrReplace(item);
            }
        }
        public PlanesDeClase getPlanesXid(int idalumno)
        {
            lock (locker)
            {
                // Get looks the value up as the PlanesDeClase primary key and throws when no row
                // has it.
                return this.conn.Get<PlanesDeClase>(idalumno);
            }
        }
        public List<PlanesDeClase> getAllPlanes()
        {
            lock (locker)
            {
                return this.conn.Table<PlanesDeClase>().ToList();
            }
        }
        public List<PlanesAdjuntos> getReferencias(int idAsignaturaPlanes)
        {
            // The select * over three joined tables is mapped onto PlanesAdjuntos, with sqlite-net
            // filling properties whose names match result columns; there is one row per attachment
            // of each plan in the subject.
            string query = "SELECT * FROM Asignatura_Planes ap JOIN PlanesDeClase pc ON ap.idasig = pc.idasignatura JOIN PlanesAdjuntos pa ON pc.idplan = pa.idplan where pc.idasignatura = ? order by created_at asc ";
            lock (locker)
            {
                return this.conn.Query<PlanesAdjuntos>(query, idAsignaturaPlanes);
            }
        }
        public PlanesAdjuntos getPlanesAdjuntosXid(int idplan)
        {
            lock (locker)
            {
                // Passes idplan as the primary-key value; Get throws when no row has it.
                return this.conn.Get<PlanesAdjuntos>(idplan);
            }
        }
        public List<PlanesAdjuntos> getAllAdjuntosxPlanDeClases(int idplan)
        {
            lock (locker)
            {
                // Keeps only attachments whose reftype is exactly DOC;
                // getAllAdjuntosxPlanDeClasesNueva returns every reftype for the plan.
                return this.conn.Table<PlanesAdjuntos>().Where(i => i.idplan == idplan && i.reftype == "DOC").ToList();
            }
        }
        public List<PlanesAdjuntos> getAllAdjuntosxPlanDeClasesNueva(int idplan)
        {
            lock (locker)
            {
                return this.conn.Table<PlanesAdjuntos>().Where(i => i.idplan == idplan).ToList();
            }
        }
        public int insertConfig(ConfigPlanes item)
        {
            lock (locker)
            {
                return this.conn.InsertOrReplace(item);
            }
        }
        public List<ConfigPlanes> GetConfigs()
        {
            lock (locker)
            {
                return this.conn.Table<ConfigPlanes>().ToList();
            }
        }
        public ConfigPlanes GetConfig(int nivel)
        {
            lock (locker)
            {
                // First ConfigPlanes row whose Nivel matches, or null when that level has no
                // config.
                return this.conn.Table<ConfigPlanes>().Where(i => i.Nivel == nivel).FirstOrDefault();
            }
        }
        public int insertAdjuntos(PlanesAdjuntos item)
        {
            lock (locker)
            {
                return this.conn.InsertOrReplace(item);
            }
        }
        public List<ConfigPlanes> getConfigs()
        {
            lock (locker)
            {
                return this.conn.Table<ConfigPlanes>().ToList();
            }
        }
        public ConfigPlanes getConfig(int nivel)
        {
            lock (locker)
            {
                return this.conn.Table<ConfigPlanes>().Where(i => i.Nivel == nivel).FirstOrDefault();
            }
        }
        public bool deleteAllConfigs()
        {
            lock (locker)
            {
                if (this.conn.DeleteAll<ConfigVisualizacionAgenda>() > 0) { return true; }
                return false;
            }
        }
        public bool deleteAllConfigsPlanes()
        {
            lock (locker)
            {
                // Returns true only when ConfigPlanes had rows to delete.
                if (this.conn.DeleteAll<ConfigPlanes>() > 0) { return true; }
                return false;
            }
        }
        public PlanesAdjuntos getAdjuntos(int idplan, int internalfileid)
        {
            lock (locker)
            {
                // Both idplan and internalfileid must match; null when no such attachment is
                // stored.
                return this.conn.Table<PlanesAdjuntos>().Where(i => (i.idplan == idplan && i.internalfileid == internalfileid)).FirstOrDefault();
            }
        }
        public int mostrarPornReferencias()
        {
            lock (locker)
            {
                // Reads the first config row only. FirstOrDefault gives null on an empty table, so
                // this returns 0 there.
                return (this.conn.Table<ConfigPlanes>().FirstOrDefault()?.solo_adjuntos_y_referencias ?? 0);
            }

        }

        public List<PlanesAdjuntos> getCountReferencias(int idAsignaturaPlanes)
        {
            // Same joins and order as getReferencias, returning the joined rows themselves; the
            // extra pa.nombre as nombre_plan column carries the attachment's nombre under a second
            // name alongside select *.
            string query = "SELECT pa.nombre as nombre_plan, * FROM Asignatura_Planes ap JOIN PlanesDeClase pc ON ap.idasig = pc.idasignatura JOIN PlanesAdjuntos pa ON pc.idplan = pa.idplan where pc.idasignatura = ? order by created_at asc ";
            lock (locker)
            {
                return this.conn.Query<PlanesAdjuntos>(query, idAsignaturaPlanes);
            }
        }
        public PlanesAdjuntos getIdFileAdjunto(int idAsignaturaPlanes, int internalfileid)
        {
            // Only pa.nombre, pc.idplan and pa.internalfileid are selected, so the returned
            // PlanesAdjuntos has just those set; the first match is returned, or null when the
            // subject has no attachment with that internalfileid.
            string query = "SELECT pa.nombre, pc.idplan, pa.internalfileid FROM Asignatura_Planes ap JOIN PlanesDeClase pc ON ap.idasig = pc.idasignatura JOIN PlanesAdjuntos pa ON pc.idplan = pa.idplan where pc.idasignatura = ? and pa.internalfileid = ? order by created_at asc ";
            lock (locker)
            {
                return this.conn.Query<PlanesAdjuntos>(query, idAsignaturaPlanes, internalfileid).FirstOrDefault();
            }
        }
        public List<PlanesDeClase> getIdPlan(int idasignatura)
        {
            // Only idplan is filled in each returned PlanesDeClase, in ascending idplan order.
            string query = "select idplan from PlanesDeClase where idasignatura = ? order by idplan asc";
            lock (locker)
            {
                return this.conn.Query<PlanesDeClase>(query, idasignatura);
            }
        }
    }
}
