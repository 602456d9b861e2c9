using System;
using System.Linq;
using SQLite;
using ZalvoTra.DAL;
using System.Collections.Generic;

namespace ZalvoTra
{
	public class NotificacionDao
	{

		SQLiteConnection conn;
		VariablesSesion2 v2;
		Object locker;

		public NotificacionDao()
		{
			var database = SNMobileDatabase.getInstance();
			this.conn = database.getConnection();
			this.locker = database.getLocker();
		}

		/// <summary>
		/// Obtiene la fecha de la última novedad con la que realizó el último sync
		/// </summary>
		public DateTime GetLastSync()
		{
			Novedad u = null;

			lock (locker)
			{
				try
				{
					// Any query error is swallowed and treated like an empty table.
					u = conn.Table<Novedad>().OrderByDescending(i => i.CreatedAt).FirstOrDefault();
				}
				catch (Exception)
				{

				}
			}

			if (u != null)
			{
				return u.CreatedAt;
			}

			// With no stored news the sync starts from 1970-01-01.
			return new DateTime(1970, 1, 1);
		}

		public int InsertOrUpdate(Novedad novedad)
		{
			try
			{
				lock (locker)
				{
					// Returns -1 on any error instead of throwing.
					return conn.InsertOrReplace(novedad);
				}
			}
			catch (Exception)
			{
				return -1;
			}
		}

		public int InsertOrUpdateNotificacion(Notificacion notificacion)
		{
			try
			{
				lock (locker)
				{
					// The table has no key, so a stored row with the same Id is deleted before the
					// insert; the notification is then updated instead of duplicated.
					conn.Execute("DELETE FROM Notificacion WHERE Id = ?", notificacion.Id);
					return conn.Insert(notificacion);
				}
			}
			catch (Exception)
			{
				return -1;
			}
		}

		public List<Novedad> Get(){
			//Obeteniendo fecha de filtro
			string queryString = "select * from novedad n";
			// Runs under the shared lock, like the other queries.
			List<Novedad> ListNovedadHistorical;
			lock (locker)
			{
				ListNovedadHistorical = conn.Query<Novedad>(queryString);
			}
			VariablesSesionDAO v = new VariablesSesionDAO();
			// Reference date comes from a server value in Unix seconds, converted to local time;
			// news whose dts is older than one month before it is hidden.
			int fechaFromServer = Convert.ToInt32(v.Getfecha());
			DateTime dateTimeNow = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			dateTimeNow = dateTimeNow.AddSeconds((double)fechaFromServer).ToLocalTime();
			// Round-trip through a formatted string drops sub-second precision; the parse depends
			// on the device culture.
			dateTimeNow = Convert.ToDateTime(dateTimeNow.ToString("yyyy/MM/dd HH:mm:ss"));
			DateTime dateFilter = dateTimeNow.AddMonths(-1);

			//Usando la fecha para filtrar lo que se ve en pantalla
			List<Novedad> newList = new List<Novedad>();
			newList.Clear();
			foreach (Novedad novedad in ListNovedadHistorical)
			{
				try
				{
					if (Convert.ToDateTime(novedad.dts) >= dateFilter)
					{
						newList.Add(novedad);
					}
					else{
						// The "informe_alumno" category is always kept regardless of age.
						if(novedad.Categoria == "informe_alumno")
						{
							newList.Add(novedad);
						}
					}
				}
				catch (Exception)
				{
					// An unparseable dts skips only that entry.
					continue;
				}
			}

			// Sorts dts as text, which matches date order only for a fixed, zero-padded format.
			return newList.OrderByDescending(nov => nov.dts).ToList();
		}

		/// <summary>
		/// Obtiene las novedades que deben ser marcadas como leidas en la nube.
		/// </summary>
		public List<Novedad> GetParaEnvio()
		{
			lock (locker)
			{
				// Unread items only, newest first.
				return conn.Table<Novedad>().Where(i => i.Leido == false).OrderByDescending(i => i.CreatedAt).ToList();
			}
		}

		public List<Notificacion> GetNotificacionParaEnvio()
		{
			lock (locker)
			{
				return conn.Table<Notificacion>().Where(i => i.Leido == false).OrderByDescending(i => i.CreatedAt).ToList();
			}
		}

		public void MarcarComoNotificada(Notificacion n)
		{
			lock (locker)
			{
				// The table has no key to update by, so the row is matched on its Id.
				conn.Execute("UPDATE Notificacion SET PendienteDeNotificar = ? WHERE Id = ?", n.PendienteDeNotificar, n.Id);
			}
		}

		public int insertConfig(ConfigVisualizacionNovedades item)
		{
			lock (locker)
			{
				return conn.InsertOrReplace(item);
			}
		}


		public bool deleteAll()
		{
			try
			{
				lock (locker)
				{
					// Clears ConfigVisualizacionNovedades only, not news or notifications.
					if (conn.DeleteAll<ConfigVisualizacionNovedades>() > 0)
					{
						return true;
					}
					else
					{
						return false;
					}

				}
			}
			catch (Exception)
			{
				return false;

			}
		}

		public bool deleteAllNotificaciones()
		{
			lock (locker)
			{
				if (conn.DeleteAll<Notificacion>() > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public bool deleteAllNovedades()
		{
			lock (locker)
			{
				if (conn.DeleteAll<Novedad>() > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public bool deleteByCategoria(string Categoria)
		{
			string sql = "";

			// Every listed category gets the same statement; any other value leaves sql empty.
			if (Categoria == "agenda")
			{
				sql = "DELETE FROM Novedad WHERE Categoria = ?";
			}
			else if (Categoria == "anotacion")
			{
				sql = "DELETE FROM Novedad WHERE Categoria = ?";
			}
			else if (Categoria == "atraso")
			{
				sql = "DELETE FROM Novedad WHERE Categoria = ?";
			}
			else if (Categoria == "avisodecobranza")
			{
				sql = "DELETE FROM Novedad WHERE Categoria = ?";
			}
			else if (Categoria == "enfermeria")
			{
				sql = "DELETE FROM Novedad WHERE Categoria = ?";
			}
			else if (Categoria == "inasistenciadiaria")
			{
				sql = "DELETE FROM Novedad WHERE Categoria = ?";
			}
			else if (Categoria == "inasistenciahoraacumulada")
			{
				sql = "DELETE FROM Novedad WHERE Categoria = ?";
			}
			else if (Categoria == "inasistenciahoradetalle")
			{
				sql = "DELETE FROM Novedad WHERE Categoria = ?";
			}
			else if (Categoria == "informe")
			{
				sql = "DELETE FROM Novedad WHERE Categoria = ?";
			}
			else if (Categoria == "agenda")
			{
				sql = "DELETE FROM Novedad WHERE Categoria = ?";
			}
			else if (Categoria == "materialdocente")
			{
				sql = "DELETE FROM Novedad WHERE Categoria = ?";
			}

			lock (locker)
			{
				int r = conn.Execute(sql, Categoria);
				// True unless exactly one row was affected, so deleting zero or several rows also
				// returns true.
				if (r != 1)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}


		/// <summary>
		/// BUG REPORTADO
		/// </summary>
		/// <returns><c>true</c>, if novedades was updated, <c>false</c> otherwise.</returns>
		public bool updateNovedades()
		{
			string sql = "";

			sql = "UPDATE Novedad set Leido = 1; ";

			lock (locker)
			{
				// Marks every row as read; the result is true unless exactly one row changed.
				int r = conn.Execute(sql);
				if (r != 1)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Marks as read every notice not waiting to be notified, so a push sends only what it brought.
		/// </summary>
		/// <returns><c>true</c>, if notificacion was updated, <c>false</c> otherwise.</returns>
		public bool updateNotificacion()
		{
			string sql = "";

			sql = "UPDATE Notificacion set Leido = 1 WHERE PendienteDeNotificar = 0; ";

			lock (locker)
			{
				int r = conn.Execute(sql);
				if (r != 1)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public List<Notificacion> getNotificaciones()
		{
			lock (locker)
			{
				return conn.Table<Notificacion>().OrderByDescending(i=>i.Fecha).ToList();
			}
		}

		public Notificacion getNotificacionesByUuid(string uuid)
		{
			lock (locker)
			{
				// Null when no notification has that uuid.
				return conn.Table<Notificacion>().Where(i => i.Uuid == uuid).FirstOrDefault();
			}
		}

	}//fin de la clase notificacion
}
