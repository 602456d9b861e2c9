/*
 * Handles SQLite access for Prefijo rows through the connection and lock shared from
 * SNMobileDatabase.
 */
using System.Collections.Generic;
using System.Linq;

using SQLite;

using ZalvoTra.DAL;

namespace ZalvoTra
{
	public class PrefijoDao
	{
		//conexion a sqlite
		SQLiteConnection conn;
		object locker;
		public PrefijoDao()
		{
			var database = SNMobileDatabase.getInstance();
			this.conn = database.getConnection();
			this.locker = database.getLocker();
		}

		public int Insert(Prefijo item)
		{
			lock (locker)
			{
				// Prefijo is keyed by Codigo, so inserting an existing code replaces the stored
				// row.
				return conn.InsertOrReplace(item);
			}
		}

		public List<Prefijo> obtieneIdiomaPorDefecto()
		{
			// Returns at most one row whose CodigoPais is 'CL', or an empty list when no such row
			// exists.
			string sql = "select * from Prefijo where CodigoPais = 'CL' limit 1";

			lock (locker)
			{
				return conn.Query<Prefijo> (sql);
			}
		}

		public List<Prefijo> Get()
		{
			lock (locker)
			{
				return conn.Table<Prefijo>().ToList();
			}
		}

		public bool deleteAll()
		{
			lock (locker)
			{
				// Returns true only when at least one row was removed, so an empty table gives
				// false.
				if (conn.DeleteAll<Prefijo>() > 0)
				{
					return true;
				}
				else
				{
					return false;
				}

			}
		}
	}
}
