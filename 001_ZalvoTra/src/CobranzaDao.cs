/*
 * Stores billing data in a local SQLite database through sqlite-net: tax documents, charges
 * (Cobro), payments (Pago), and the display settings for charges and payments. CobranzaDAO gets a
 * connection and a lock object from SNMobileDatabase and wraps every read and write in that lock.
 * Pago and the ConfigVisualizacion classes are row types whose JSON constructors copy each field
 * on its own, so a missing or unconvertible field keeps its default and does not stop the rest.
 * The settings tables are cleared before each insert, so reads take the first row found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using ZalvoTra.DAL;
using Newtonsoft.Json.Linq;
using Realms;

namespace ZalvoTra
{
    /// <summary>
    /// Data access for the billing tables. Every public method takes the shared lock before using
    /// the connection.
    /// </summary>
    public class CobranzaDAO
    {
        /// <summary>
        /// sqlite-net connection obtained from SNMobileDatabase.getInstance(1) in the constructor.
        /// All queries and writes in this class go through it.
        /// </summary>
        SQLiteConnection conn;
        /// <summary>
        /// Monitor object used by every method here before touching conn. It comes from the same
        /// database instance as conn.
        /// </summary>
        private object locker;
        
        /// <summary>
        /// Takes both the connection and its lock from one SNMobileDatabase instance. This pairs
        /// the lock with the connection it protects.
        /// </summary>
        public CobranzaDAO()
        {
            SNMobileDatabase zalvoTraDatabase = SNMobileDatabase.getInstance(1);
            this.conn = zalvoTraDatabase.getConnection();
            this.locker = zalvoTraDatabase.getLocker();
        }

        /// <summary>
        /// Guarda en en la bd de la aplicacion el documento tributario
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int insertTaxDoc(TaxDocument item)
        {
            lock (locker)
            {
                // InsertOrReplace overwrites a row that has the same primary key instead of adding
                // a duplicate. It returns the row count reported by sqlite-net.
                return conn.InsertOrReplace(item);
            }
        }

        /// <summary>
        /// Elimina todos los documentos tributarios
        /// </summary>
        /// <returns></returns>
        public bool deleteAllTaxDocs()
        {
            lock (locker)
            {
                // DeleteAll returns the number of rows removed, so an empty table gives false even
                // though nothing failed.
                if (conn.DeleteAll<TaxDocument>() > 0)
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
        /// Consultar Todos los Documentos Tributarios
        /// </summary>
        /// <returns></returns>
        public List<TaxDocument> getTaxDocs(bool IsSummary)
        {
            List<TaxDocument> dataPre = new List<TaxDocument>();
            // Stays empty for the full list. In summary mode it becomes " LIMIT 2", with the
            // leading space, so it can be appended directly to the query.
            string limit = "";
            if (IsSummary)
            {
                limit = " LIMIT 2";
            }
            // Summary example: "SELECT * FROM TaxDocument ORDER BY Folio DESC LIMIT 2" returns the
            // two rows with the highest Folio.
            string query = "SELECT * FROM TaxDocument ORDER BY Folio DESC" + limit;
            lock (locker)
            {
                // An empty table gives an empty list. The null check below ensures callers never
                // receive null.
                dataPre = conn.Query<TaxDocument>(query);
                if (dataPre == null)
                {
                    return new List<TaxDocument>();
                }
                else
                    return dataPre;
            }
        }

        /// <summary>
        /// Guarda en en la bd de la aplicacion el Cobro
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int insertCobro(Cobro item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        /// <summary>
        /// Consultar Todos los Cobros 
        /// </summary>
        /// <returns></returns>
        public List<Cobro> getCobros_()
        {
            // Newest due date first, and Id DESC breaks ties between charges due on the same date.
            // getCobros uses the same order outside summary mode.
            string query = "SELECT * FROM Cobro ORDER BY FechaVencimiento DESC, Id DESC";
            lock (locker)
            {
                return conn.Query<Cobro>(query);
            }
        }

        /// <summary>
        /// Consultar Todos los Cobros 
        /// </summary>
        /// <returns></returns>
        public List<Cobro> getCobros(bool IsSummary, PaymentsSummarySectionType Type)
        {
            List<Cobro> dataPre = new List<Cobro>();
            lock (locker)
            {
                // Summary mode returns at most two charges whose MontoAPagar text is not exactly
                // "0". No ordering is applied in this branch.
                if (IsSummary)
                {
                    DateTime now = DateTime.Now;
                    // The window is the next 30 days, measured from the current local time. For
                    // example, with now = day D at 10:00, a charge due at D+30 10:00 is included
                    // and one due at D+30 10:01 is not.
                    DateTime next = now.AddDays(30);
                    switch(Type)
                    {
                        // Overdue means a due date strictly before now. A charge due at exactly
                        // now matches neither this case (< now) nor the default case (> now).
                        case PaymentsSummarySectionType.OverdueAdvice:
                            dataPre = conn.Table<Cobro>().Where(x => x.FechaVencimiento < now && x.MontoAPagar != "0").Take(2).ToList();
                            break;
                        default:
                            // Every section type other than OverdueAdvice gets the upcoming 30-day
                            // window.
                            dataPre = conn.Table<Cobro>().Where(x => x.FechaVencimiento > now && x.FechaVencimiento <= next && x.MontoAPagar != "0").Take(2).ToList();
                            break;
                    }
                }
                else
                {
                    string query = "SELECT * FROM Cobro ORDER BY FechaVencimiento DESC, Id DESC";
                    // Full list in the same order as getCobros_.
                    dataPre = conn.Query<Cobro>(query).ToList();
                }
                if (dataPre == null)
                {
                    return new List<Cobro>();
                }
                else
                    return dataPre;
            }
        }

        /// <summary>
        /// Consultar Cobro por Id 
        /// </summary>
        /// <returns></returns>
        public Cobro getCobro(int idCobro)
        {
            lock (locker)
            {
                // Returns null when no charge has this Id.
                return (from i in conn.Table<Cobro>() where i.Id == idCobro select i).FirstOrDefault<Cobro>();
            }
        }

        /// <summary>
        /// Elimina todos los cobros
        /// </summary>
        /// <returns></returns>
        public bool deleteAll()
        {
            lock (locker)
            {
                // Reports whether any charge rows existed, not whether the call succeeded.
                if (conn.DeleteAll<Cobro>() > 0)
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
        /// Guarda en en la bd de la aplicacion la configuracion de visualizacion
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int insertConfig(ConfigVisualizacionCobranza item)
        {
            // Clears the table before inserting, so after this call the table holds only the row
            // just written. getConfig relies on reading the first row.
            this.deleteAllConfigs();
            lock (locker)
            {
                // Uses Insert rather than InsertOrReplace because the table was just emptied.
                return conn.Insert(item);
            }
        }

        /// <summary>
        /// Consultar la Configuracion de visualizacion
        /// </summary>
        /// <returns></returns>
        public ConfigVisualizacionCobranza getConfig()
        {
            lock (locker)
            {
                // Reads the single stored settings row.
                ConfigVisualizacionCobranza result = conn.Table<ConfigVisualizacionCobranza>().FirstOrDefault();
                // With no stored settings, the caller gets a fresh instance with every flag at 0
                // or false instead of null.
                if (result == null)
                {
                    result = new ConfigVisualizacionCobranza();
                }
                return result;
            }
        }

        /// <summary>
        /// Elimina todos los configs
        /// </summary>
        /// <returns></returns>
        public bool deleteAllConfigs()
        {
            lock (locker)
            {
                if (conn.DeleteAll<ConfigVisualizacionCobranza>() > 0)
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
        /// Guarda en en la bd de la aplicacion el Pago
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int insertPago(Pago item)
        {
            lock (locker)
            {
                // A payment with an existing Id replaces the stored row, because Id is the primary
                // key of Pago.
                return conn.InsertOrReplace(item);
            }
        }

        /// <summary>
        /// Consultar Todos los Pagos 
        /// </summary>
        /// <returns></returns>
        public List<Pago> getPagos(bool IsSummary)
        {
            List<Pago> dataPre = new List<Pago>();
            string limit = "";
            if (IsSummary)
            {
                limit = " LIMIT 2";
            }
            // Newest payment date first, with Id DESC as tiebreaker. Summary mode appends " LIMIT
            // 2" to return only the two most recent payments.
            string query = "SELECT * FROM Pago ORDER BY FechaPago DESC, Id DESC" + limit;
            lock (locker)
            {
                dataPre = conn.Query<Pago>(query);
                if (dataPre == null)
                {
                    return new List<Pago>();
                }
                else
                    return dataPre;
            }
        }

        /// <summary>
        /// Consultar Pago por Id 
        /// </summary>
        /// <returns></returns>
        public Pago getPago(int idPago)
        {
            lock (locker)
            {
                // Returns null when no payment has this Id.
                return (from i in conn.Table<Pago>() where i.Id == idPago select i).FirstOrDefault<Pago>();
            }
        }

        /// <summary>
        /// Elimina todos los pagos
        /// </summary>
        /// <returns></returns>
        public bool deleteAllPagos()
        {
            lock (locker)
            {
                if (conn.DeleteAll<Pago>() > 0)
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
        /// Guarda en en la bd de la aplicacion la configuracion de visualizacion pagos
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int insertConfigPago(ConfigVisualizacionPagos item)
        {
            // Same clear-then-insert pattern as insertConfig, which leaves only the new settings
            // row in the table.
            this.deleteAllConfigsPagos();
            lock (locker)
            {
                return conn.Insert(item);
            }
        }

        /// <summary>
        /// Consultar la Configuracion de visualizacion
        /// </summary>
        /// <returns></returns>
        public ConfigVisualizacionPagos getConfigPago()
        {
            lock (locker)
            {
                // Unlike getConfig, this returns null when no payment settings are stored, so
                // callers must check for null.
                return conn.Table<ConfigVisualizacionPagos>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Elimina todos los configs pagos
        /// </summary>
        /// <returns></returns>
        public bool deleteAllConfigsPagos()
        {
            lock (locker)
            {
                if (conn.DeleteAll<ConfigVisualizacionPagos>() > 0)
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

    /// <summary>
    /// Stored payment row. It is built either empty or from one JSON object of a server response.
    /// </summary>
    public class Pago
    {
        public Pago()
        {
        }

        /// <summary>
        /// Each field is read in its own try/catch. A missing key or a value that cannot be cast
        /// leaves that property at its default (0, DateTime.MinValue or null) while the other
        /// fields are still read.
        /// </summary>
        public Pago(JObject json)
        {
            try
            {
                this.Id = (int)json.SelectToken("idpago");
            }
            catch
            { }
            try
            {
                this.FechaPago = (DateTime)json.SelectToken("fechapago");
            }
            catch
            { }
            try
            {
                // The amount is passed through UtilesString.darFormatoMoneda before storing, so
                // MontoPago holds that formatted text rather than the raw JSON value.
                this.MontoPago = UtilesString.darFormatoMoneda((string)json.SelectToken("montopago"));
            }
            catch
            { }
            try
            {
                // The balance is stored as the raw JSON string with no formatting, unlike
                // MontoPago.
                this.SaldoPago = ((string)json.SelectToken("saldopago"));
            }
            catch
            { }
            try
            {
                this.FormaPago = (string)json.SelectToken("formapago");
            }
            catch { }
        }

        /// <summary>
        /// Primary key, so insertPago with an Id already stored replaces that row.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public DateTime FechaPago { get; set; }
        public string MontoPago { get; set; }
        public string SaldoPago { get; set; }
        public string FormaPago { get; set; }
    }

    /// <summary>
    /// Payment display settings. insertConfigPago keeps this table to one row, and the class has no
    /// primary key.
    /// </summary>
    public class ConfigVisualizacionPagos
    {
        public ConfigVisualizacionPagos()
        {
        }

        /// <summary>
        /// Numeric settings are cast straight to int. A missing or non-numeric value leaves the
        /// property at 0.
        /// </summary>
        public ConfigVisualizacionPagos(JToken json)
        {
            try
            {
                this.Publicar = (int)json["pagos_publicar"];
            }
            catch
            { }
            try
            {
                this.FormaDePago = (int)json["pagos_formadepago"];
            }
            catch
            { }
            try
            {
                this.Disponible = (int)json["pagos_disponible"];
            }
            catch
            { }
            try
            {
                // Turned into a bool: only the value 1 gives true. For example, 0 or 2 gives
                // false, and a missing key keeps false.
                VisibleApoAcademico = ((int)json.SelectToken("pagos_visible_apoacademico") == 1);
            }
            catch
            { }
        }

        public int Publicar { get; set; }
        public int FormaDePago { get; set; }
        public int Disponible { get; set; }
        public bool VisibleApoAcademico { get; set; }
    }

    /// <summary>
    /// Charge and tax-document display settings. getConfig returns a default instance when none is
    /// stored.
    /// </summary>
    public class ConfigVisualizacionCobranza
    {
        public ConfigVisualizacionCobranza()
        {
        }

        /// <summary>
        /// Each setting is read independently, and any that fails to convert stays at 0 or false.
        /// The avisos_ and plain keys are kept as ints, while the docstrib_ keys are turned into
        /// bools.
        /// </summary>
        public ConfigVisualizacionCobranza(JToken json)
        {
            try
            {
                this.Publicar = (int)json["avisos_publicar"];
            }
            catch
            { }
            try
            {
                this.VisibleApoAcademico = (int)json["avisos_visible_apoacademico"];
            }
            catch
            { }
            try
            {
                this.SaldoAnterior = (int)json["saldoanterior"];
            }
            catch
            { }
            try
            {
                this.Intereses = (int)json["intereses"];
            }
            catch
            { }
            try
            {
                this.Detalle = (int)json["detalle"];
            }
            catch
            { }
            try
            {
                this.Webpay = (int)json["webpay"];
            }
            catch
            { }
            try
            {
                this.PagoPorReferencias = (int)json["pago_por_referencias"];
            }
            catch
            { }
            try
            {
                this.Multipagos = (int)json["multipagos"];
            }
            catch
            { }
            try
            {
                this.PagoDisponible = (int)json["pagodisponible"];
            }
            catch
            { }
            try
            {
                // Each docstrib_ flag is true only when its JSON value is exactly 1.
                DocsTributariosPublicar = ((int)json.SelectToken("docstrib_publicar") == 1);
            }
            catch
            { }
            try
            {
                DocsTributariosVisibleApoAcademico = ((int)json.SelectToken("docstrib_visible_apoacademico") == 1);
            }
            catch
            { }
            try
            {
                DocsTributariosPermiteDescarga = ((int)json.SelectToken("docstrib_permite_descarga") == 1);
            }
            catch
            { }
            try
            {
                DocsTributariosCondicionarDescarga = ((int)json.SelectToken("docstrib_condicionar_descarga") == 1);
            }
            catch
            { }
        }

        public int Publicar { get; set; }
        public int VisibleApoAcademico { get; set; }
        public int SaldoAnterior { get; set; }
        public int Intereses { get; set; }
        public int Detalle { get; set; }
        public int Webpay { get; set; }
        public int PagoPorReferencias { get; set; }
        public int Multipagos { get; set; }
        public int PagoDisponible { get; set; }
        public bool DocsTributariosPublicar { get; set; }
        public bool DocsTributariosVisibleApoAcademico { get; set; }
        public bool DocsTributariosPermiteDescarga { get; set; }
        public bool DocsTributariosCondicionarDescarga { get; set; }
    }

    /// <summary>
    /// Agenda display settings, built from the agenda_nivel and agenda_publicar values of a JSON
    /// token.
    /// </summary>
    public class ConfigVisualizacionAgenda
    {
        public ConfigVisualizacionAgenda()
        {
        }

        public ConfigVisualizacionAgenda(JToken json)
        {
            try
            {
                this.Nivel = (int)json["agenda_nivel"];
            }
            catch
            { }
            try
            {
                this.Publicar = (int)json["agenda_publicar"];
            }
            catch
            { }
        }

        /// <summary>
        /// Nivel is the SQLite primary key, so a table of these rows holds at most one entry per
        /// level.
        /// </summary>
        [PrimaryKey]
        public int Nivel { get; set; }
        public int Publicar { get; set; }
    }
}
