/*
 * Handles SQLite access for DispositivosAsociados through SNMobileDatabase's shared connection and
 * lock. Callers list devices, find one by token, upsert one, or clear the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;


using ZalvoTra.DAL;
using Newtonsoft.Json;

namespace ZalvoTra
{
	public class MiCuentaDao
	{
		SQLiteConnection conn;//conexion a sqlite
		Object locker;//para procesos asincrónicos
		public MiCuentaDao()
		{

			var database = SNMobileDatabase.getInstance();
			this.conn = database.getConnection();
			this.locker = database.getLocker();
		}


		public List<DispositivosAsociados> Get()
		{
			lock (locker)
			{
				// Newest updated_at comes first. SQLite sorts nulls lowest, so devices without a
				// date come last.
				return conn.Table<DispositivosAsociados>().OrderByDescending(i => i.updated_at).ToList();
			}
		}

		public DispositivosAsociados getDispositivo(string token)
		{
			lock (locker)
			{

				// Returns null when no device has this token.
				return conn.Table<DispositivosAsociados>().Where(i => i.device_token == token).FirstOrDefault();
			}
		}


		public bool deleteAll()
		{
			lock (locker)
			{
				// Returns true only when at least one row was removed.
				if (conn.DeleteAll<DispositivosAsociados>() > 0)
				{
					return true;
				}
				else
				{
					return false;
				}

			}
		}

		public int InsertOrUpdate(DispositivosAsociados disp)
		{
			lock (locker)
			{
				// Replaces any stored device with the same device_token, so repeating a save
				// leaves one row.
				return conn.InsertOrReplace(disp);
			}
		}
	}
}
