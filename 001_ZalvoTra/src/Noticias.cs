/*
 * Stores school news records and per-level news display settings in the app's shared SQLite
 * database. Noticias and ConfigVisualizacionNoticias are the table rows, each filled from a JSON
 * object one field at a time. NoticiasDao performs every read, insert and delete while holding the
 * locker obtained along with the connection, so calls from several threads run one at a time on
 * that connection.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System.Collections.Generic;
using ZalvoTra.DAL;

namespace ZalvoTra
{
    public class NoticiasDao
    {
        SQLiteConnection conn;
        private object locker;

        public NoticiasDao()
        {

            SNMobileDatabase dbConn = SNMobileDatabase.getInstance(1);
            this.conn = dbConn.getConnection();
            locker = dbConn.getLocker();
        }

        /// <summary>
        /// Plain Insert, unlike InsertConfig, does not replace a row that has the same Id.
        /// </summary>
        public int InsertNoticia(Noticias item)
        {
            lock (locker)
            {
                return conn.Insert(item);
            }
        }



        public List<Noticias> GetNoticiaList(int idColegio)
        {
            lock (locker)
            {
                // Id is the primary key, so this list holds at most one item; an unknown id gives
                // an empty list.
                var list = from i in conn.Table<Noticias>() where i.Id == idColegio orderby i.Id ascending select i;

                return list.ToList();
            }
        }

        public Noticias GetNoticia()
        {
            lock (locker)
            {
                var list = from i in conn.Table<Noticias>() select i;

                // Returns whichever row the table yields first, with no ordering, or null when the
                // table is empty.
                return list.FirstOrDefault();
            }
        }


        public List<Noticias> GetNoticiaList2()
        {
            lock (locker)
            {
                var list = from i in conn.Table<Noticias>() orderby i.Id ascending select i;

                return list.ToList();
            }
        }

        public bool DeleteAllNoticias()
        {
            lock (locker)
            {
                // DeleteAll returns the number of rows removed, so an already empty table gives
                // false, not an error.
                if (conn.DeleteAll<Noticias>() > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        //CONFIG
        public int InsertConfig(ConfigVisualizacionNoticias item)
        {
            lock (locker)
            {
                // InsertOrReplace keeps one config per id, so reloading a level overwrites its
                // earlier setting.
                return conn.InsertOrReplace(item);
            }

        }

        public List<ConfigVisualizacionNoticias> GetConfigs()
        {
            lock (locker)
            {
                return conn.Table<ConfigVisualizacionNoticias>().ToList();
            }
        }

        public ConfigVisualizacionNoticias GetConfig(int id)
        {
            lock (locker)
            {
                var list = from i in conn.Table<ConfigVisualizacionNoticias>() where i.id == id select i;

                // Gives null when no config is stored for that level.
                return list.FirstOrDefault();
            }
        }

        public bool DeleteAllConfigs()
        {
            lock (locker)
            {
                if (conn.DeleteAll<ConfigVisualizacionNoticias>() > 0)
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


    public class ConfigVisualizacionNoticias
    {
        public ConfigVisualizacionNoticias()
        {
        }


        public ConfigVisualizacionNoticias(JToken json)
        {

            // agenda_nivel becomes the primary key; if it is missing or not an integer the id
            // stays 0, and every such config would share that key.
            try
            {
                id = (int)json["agenda_nivel"];
            }
            catch { }

            try
            {
                Publicar = (int)json["agenda_publicar"];

            }
            catch { }

        }


        [PrimaryKey]
        public int id { get; set; }

        public int Publicar { get; set; }
    }

    public class Noticias
    {
        public Noticias()
        {
        }

        [PrimaryKey]
        public int Id { get; set; }

        public string NombreColegio { get; set; }

        public string RolColegio { get; set; }

        public string Activo { get; set; }

        public string Publica_Noticia { get; set; }
        public string Url_Noticia { get; set; }


        public Noticias(JObject oBasicos)
        {
            // Each field is read in its own try, so one bad value leaves only that property at its
            // default and the rest are still filled.
            try
            {
                Id = (int)oBasicos["id"];
            }
            catch { }

            try
            {
                NombreColegio = (string)oBasicos["nombre"];
            }
            catch { }

            try
            {
                RolColegio = (string)oBasicos["rol"];
            }
            catch { }

            try
            {
                Activo = (string)oBasicos["activo"];
            }
            catch { }

            try
            {
                Publica_Noticia = (string)oBasicos["publica_noticia"];
            }
            catch { }

            try
            {
                Url_Noticia = (string)oBasicos["url_noticia"];
            }
            catch { }
        }
    }
}
