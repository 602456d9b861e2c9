/*
 * Stores and queries a student's teachers, subjects and timetable. These are linked through
 * IdAlumnoIdAsignatura rows (student to subject), Asignatura rows (subject to teacher) and Horario
 * rows. The query methods join these tables in SQL and map the columns by name onto the entity
 * types. All work runs under the lock shared by every DAO, so it is serialized on the single
 * connection.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
    public class ProfesorDAO
    {
        SQLiteConnection conn ;
        object locker;

        public ProfesorDAO()
        {
            SNMobileDatabase _Db = SNMobileDatabase.getInstance(1);
            conn = _Db.getConnection();
            locker = _Db.getLocker();
        }

        public int insertAlumnoAsignatura(IdAlumnoIdAsignatura item)
        {
            lock (locker)
            {
                // Plain Insert, unlike the other inserters here, so a link row is added rather
                // than replaced.
                return conn.Insert(item);
            }
        }
        public int insertAsignatura(Asignatura item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }
        public int insertProfesor(Profesor item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }
        public int insertHorario(Horario item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }
        public List<Profesor> getProfesoresByAlumno(int idAlumno)
        {
            // DISTINCT keeps a teacher to one row. Without it, a teacher with three of the
            // student's subjects would appear three times. Only the listed columns are filled on
            // the returned Profesor objects.
            string query = "SELECT DISTINCT Profesor.id, Profesor.Nombres, Profesor.ApPaterno, Profesor.ApMaterno, Profesor.Email, Profesor.Foto "
                    + "FROM IdAlumnoIdAsignatura "
                    + "INNER JOIN Asignatura ON IdAlumnoIdAsignatura.IdAsignatura = Asignatura.Id "
                    + "INNER JOIN Profesor ON Asignatura.IdProfesor = Profesor.Id "
                    + "WHERE IdAlumnoIdAsignatura.IdAlumno = ? "
                    + "ORDER BY Profesor.ApPaterno ASC";

            lock (locker)
            {
                return conn.Query<Profesor>(query, idAlumno);
            }
        }
        public List<Asignatura> getAsignaturasByProfesorByNivel(int idProfesor, int idAlumno)
        {
            // Without DISTINCT, a subject linked to the student twice appears twice.
            string query = "SELECT a.* FROM  IdAlumnoIdAsignatura iaia JOIN Asignatura a ON iaia.IdAsignatura = a.Id WHERE a.IdProfesor = ? AND iaia.IdAlumno = ? ORDER BY a.NombreOficial ASC";

            lock (locker)
            {
                return conn.Query<Asignatura>(query, idProfesor, idAlumno);
            }
        }
        public List<Horario> getHorariosByProfesorByNivel(int idProfesor, int idAlumno)
        {
            // Desde and hasta come from the DefinicionHoraria row with the same hour number. The
            // inner joins drop any slot that has no such row.
            string query = "SELECT DISTINCT h.id, h.idasignatura, h.idprofesor, h.numerodia, deho.desde, deho.hasta "
                    + "FROM horario h "
                    + "INNER JOIN IdAlumnoIdAsignatura iaia "
                    + "ON h.idasignatura = iaia.IdAsignatura "
                    + "JOIN DefinicionHoraria deho on h.numerohora = deho.numhora "
                    + "WHERE h.idProfesor = ? AND iaia.IdAlumno = ? "
                    + "ORDER BY h.NumeroDia ASC, h.NumeroHora ASC";

            lock(locker)
            {
                return conn.Query<Horario>(query, idProfesor, idAlumno);
            }
        }
        public Profesor getProfesor(int id)
        {
            lock (locker)
            {
                // Returns null for an unknown id.
                return conn.Table<Profesor>().Where(i => i.Id == id).FirstOrDefault();
            }
        }
        public Profesor getProfesorByAsignaturaId(int idAsignatura)
        {
            // Returns null when the subject is missing or has no matching teacher.
            string query = "SELECT Profesor.id, Profesor.Nombres, Profesor.ApPaterno, Profesor.ApMaterno, Profesor.Email, Profesor.Foto "
                    + "FROM Asignatura "
                    + "INNER JOIN Profesor ON Asignatura.IdProfesor = Profesor.Id "
                    + "WHERE Asignatura.Id = ? LIMIT 1";


            lock (locker)
            {
                return conn.Query<Profesor>(query, idAsignatura).FirstOrDefault();
            }
        }
        public bool deleteAll()
        {
            lock (locker)
            {
                int resp = conn.DeleteAll<Profesor>();

                // Because && short-circuits, each later table is cleared only when every earlier
                // delete removed rows. For example, an empty Profesor table leaves the other three
                // tables untouched and returns false.
                resp = resp > 0 && conn.DeleteAll<IdAlumnoIdAsignatura>() > 0 ? 1 : 0;
                resp = resp > 0 && conn.DeleteAll<Asignatura>() > 0 ? 1 : 0;
                resp = resp > 0 && conn.DeleteAll<Horario>() > 0 ? 1 : 0;

                if (resp > 0)
                {
                    return true;
                }
                return false;

            }
        }
    }
}
