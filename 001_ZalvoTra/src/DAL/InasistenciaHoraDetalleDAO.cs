/*
 * Reads and writes InasistenciaHoraDetalle rows under the lock obtained through SNMobileDatabase.
 * Besides the replace, delete and read-all calls, it runs raw SQL per student for three reads: a
 * plain list, a list with one row per Fecha plus a count for each date, and the rows for a single
 * Fecha. These three raw-query methods catch every exception and return null, so callers must
 * handle a null list as well as an empty one.
 */
using System;
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace ZalvoTra.DAL
{
	public class InasistenciaHoraDetalleDAO
	{
		private SQLiteConnection conn;
		private object locker;

		public InasistenciaHoraDetalleDAO()
		{
			SNMobileDatabase dbHelper = SNMobileDatabase.getInstance (1);
			this.conn = dbHelper.getConnection ();
			this.locker = dbHelper.getLocker ();
		}

		//INSERT
		public int insert(InasistenciaHoraDetalle inasistencia){
			lock (locker) { 
				return conn.InsertOrReplace(inasistencia);
			}
		}

		//DELETE ALL
		public bool deleteAll(){
			lock (locker) { 
				if(conn.DeleteAll<InasistenciaHoraDetalle>() > 0){
					return true;
				}
				return false;
			}
		}

		//DELETE BY ALUMNO ID
		public bool deleteXIdalumno(int id){
			lock (locker) { 
				if(conn.Execute("DELETE FROM InasistenciaHoraDetalle WHERE idalumno = ?", id) > 0){
					return true;
				}
				return false;
			}
		}

		//SELECT BY ALUMNO ID
		public List<InasistenciaHoraDetalle> getXIdalumno(int idalumno){
			try{
				var sql = "select * from InasistenciaHoraDetalle i where i.IdAlumno == ? order by i.Fecha desc;";

				lock (locker) {
					return conn.Query<InasistenciaHoraDetalle>(sql, idalumno);
				}
			}catch(Exception e){
			}
			return null;
		}

		public List<InasistenciaHoraDetalle> getXIdalumnoAgrupada(int idalumno){
			try{
				// Subquery t1 keeps one row per Fecha for the student. Joining it to all of that
				// student's rows on Fecha and grouping again makes count(*) the number of rows on
				// each date, returned in the NumeroHoras column. For example, three rows on one
				// date and one row on another give two results, with NumeroHoras 3 and 1.
				var sql = "select t1.* ,count(*) as NumeroHoras from" +
					"( " +
					"   select * from InasistenciaHoraDetalle i where i.IdAlumno == ? group by i.Fecha order by i.Fecha desc " +
					") t1 " +
					"inner join " +
					"( " +
					"    select * from InasistenciaHoraDetalle where idAlumno = ?" +
					" ) t2 " +
					"on t1.Fecha = t2.Fecha " +
					"group by t1.fecha";

				lock (locker) {
					// The student id is bound twice, once for each subquery.
					return conn.Query<InasistenciaHoraDetalle>(sql, idalumno, idalumno);
				}
			}catch(Exception e){
			}
			return null;
		}

		public List<InasistenciaHoraDetalle> getXFecha(int idasignatura, int idalumno, long fecha){
			try{
				var sql =  "select * from InasistenciaHoraDetalle i where i.IdAlumno == ? and i.Fecha == ? order by i.Fecha desc;";

				lock (locker) {
					return conn.Query<InasistenciaHoraDetalle>(sql, idalumno, fecha);
				}
			}catch(Exception e){
			}
			return null;
		}

		public List<InasistenciaHoraDetalle> getAll(){
			lock (locker) { 
				return conn.Table<InasistenciaHoraDetalle> ().ToList();
			}
		}

		public InasistenciaHoraDetalle getInasistenciaHoraDetalleXid(int id){
			lock (locker) { 
				return  conn.Get<InasistenciaHoraDetalle> (id);
			}
		}
	}
}
