/*
 * Persists VacunaDP rows that are split by the isNewLocalData flag into two groups. Each read and
 * each delete touches only one group, so clearing the unflagged rows leaves the flagged ones in
 * place, and the reverse. All methods hold the lock shared through
 * DAL.SNMobileDatabase.getInstance(1).
 */
using System.Collections.Generic;
using SQLite;
// Clase Data Access Object de las tablas VacunasDP
using System.Linq;

namespace ZalvoTra
{
    public class VacunaDPDAO
    {
        private SQLiteConnection conn;
        private object locker;


        public VacunaDPDAO()
        {
            var db = DAL.SNMobileDatabase.getInstance(1);
            conn = db.getConnection();
            locker = db.getLocker();
        }


        public int insertarVacuna(VacunaDP item)
        {
            lock (locker)
            {
                // A row whose primary key already exists is replaced, not duplicated.
                return conn.InsertOrReplace(item);
            }
        }

        public List<VacunaDP> obtenerVacunas(int idAlumno)
        {
            lock (locker)
            {
                // Flagged rows never appear here, even when they belong to idAlumno.
                return conn.Table<VacunaDP>().Where(i => i.IdAlumno == idAlumno).Where(i => i.isNewLocalData == false).ToList();
            }
        }

        public List<VacunaDP> obtenerVacunasPendientesEnviar()
        {
            lock (locker)
            {
                return conn.Table<VacunaDP>().Where(i => i.isNewLocalData == true).ToList();
            }
        }
        
        public bool eliminarVacunas()
        {
            lock (locker)
            {
                // The table name in this raw SQL must match the one sqlite-net uses for VacunaDP.
                // The method returns true only if at least one row was deleted.
                if (conn.Execute("DELETE FROM VacunaDP WHERE isNewLocalData = false") > 0)
                {
                    return true;
                }
                
                return false;
            }
        }
        
        public bool eliminarVacunasPendientesDeEnviar()
        {
            lock (locker)
            {
                // Removes only flagged rows. It returns false when none existed.
                if (conn.Execute("DELETE FROM VacunaDP WHERE isNewLocalData = true") > 0)
                {
                    return true;
                }
                
                return false;
            }
        }
    }
}
