/*
 * Reads and writes cached teaching material and per-level display configs in the SQLite database
 * from SNMobileDatabase instance 1. Each method holds the locker from that database while it uses
 * the shared connection, so calls made from different threads run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using ZalvoTra.DAL;

namespace ZalvoTra
{
	public class MaterialDocenteDao
	{
		private SQLiteConnection dbConn;
		private Object locker;

		public MaterialDocenteDao()
		{
			var db = SNMobileDatabase.getInstance(1);
			dbConn = db.getConnection();
			locker = db.getLocker();
		}

		public int insertMaterialDocente(MaterialDocente item)
		{
			lock (locker)
			{
				return dbConn.Insert(item);
			}
		}

		public List<MaterialDocente> GetAsignaturas(int idAlumno)
		{
			// Only the selected columns map onto MaterialDocente, giving one row per subject for
			// the student. Fields that were not selected keep their defaults.
			var sql = "SELECT md.AsignaturaId, md.AsignaturaNombre, count(*) CantGuias " +
				"FROM MaterialDocente md " +
				"WHERE IdAlumno = ? " +
				"GROUP BY md.AsignaturaId, md.AsignaturaNombre " +
				"ORDER BY md.AsignaturaNombre ASC";

			lock (locker)
			{
				return dbConn.Query<MaterialDocente>(sql, idAlumno).ToList();
			}
		}

		public List<MaterialDocente> GetGuiasPorAsignatura(int idAsignatura)
		{
			// Unlike GetAsignaturas, this does not filter by student. The most recently modified
			// rows come first.
			var sql = "SELECT md.* FROM MaterialDocente md " +
				"WHERE md.AsignaturaId = ? " +
				"ORDER BY md.FechaModificacion DESC";

			lock (locker)
			{
				return dbConn.Query<MaterialDocente>(sql, idAsignatura).ToList();
			}
		}

		public MaterialDocente GetGuia(int idDocumento)
		{
			var sql = "SELECT md.* FROM MaterialDocente md " +
				"WHERE md.IdDocumento = ?";

			lock (locker)
			{
				// Returns null when no row has that IdDocumento.
				return dbConn.Query<MaterialDocente>(sql, idDocumento).FirstOrDefault();
			}
		}

		public bool DeleteMaterialDocente() {
			lock (locker)
			{
				// Returns false whenever no rows were deleted, including when the table was
				// already empty.
				if (dbConn.DeleteAll<MaterialDocente>() > 0)
				{
					return true;
				}
				
				return false;
			}
		}

		public int InsertConfig(ConfigVisualizacionMaterialDocente item) {
			lock (locker) {
				// Replaces any row that has the same Nivel key, so saving a level twice still
				// leaves one row.
				return dbConn.InsertOrReplace (item);
			}
		}
		/// <summary>
		/// Obtiene las configuraciones para cada nivel.
		/// </summary>
		/// <returns>The configs.</returns>
		public List<ConfigVisualizacionMaterialDocente> GetConfigs() {
			lock (locker) {
				return dbConn.Table<ConfigVisualizacionMaterialDocente>().ToList ();
			}
		}

		public ConfigVisualizacionMaterialDocente GetConfig(int nivel) {
			lock (locker) {
				// Returns null when no config is stored for that level.
				var config = dbConn.Table<ConfigVisualizacionMaterialDocente>().Where (i => i.Nivel == nivel).FirstOrDefault ();
				return config;
			}
		}
		/// <summary>
		/// Eliminar todas las configuaciones. útil cuando no se requiere más
		/// </summary>
		/// <returns><c>true</c>, if all configs was deleted, <c>false</c> otherwise.</returns>
		public bool DeleteAllConfigs() {
			lock (locker) {
				if (dbConn.DeleteAll<ConfigVisualizacionMaterialDocente>() > 0)
				{
					return true;
				}

				return false;
			}
		}
	}
}
