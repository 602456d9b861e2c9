/*
 * Fetches a redemption code for a school benefit from the cloud API, and exposes locally stored
 * benefit data through the BeneficioColegio and Beneficio records that the DAOs return. The
 * controller reads the stored JWT when it is constructed and asks TokenFenbetorAPIController for a
 * new one only when that value is empty. After each API response it hands the renewed token back
 * to the token controller, so the stored token and tokenHeader stay in step.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ZalvoTra.DAL;
using ZalvoTra.NL;
using SQLite;
using ZalvoTra.AL;
using Autofac;
using Plugin.Connectivity;

namespace ZalvoTra
{
    public class BeneficioColegioController
    {
        private VariablesSesionController vs;
        private BeneficioColegioDAO beneficioColegioDAO;
        private BeneficioDAO beneficioDAO;
        private Connection3 conn;
        private TokenFenbetorAPIController tokenFenbetorAPIController;
        /// <summary>
        /// Bearer token sent with each API call; it starts as the stored token and is replaced by
        /// whatever updateLocalToken returns after each response.
        /// </summary>
        private string tokenHeader = "";

        public BeneficioColegioController()
        {
            beneficioColegioDAO = new BeneficioColegioDAO();
            beneficioDAO = new BeneficioDAO();
            vs = new VariablesSesionController();
            tokenFenbetorAPIController = new TokenFenbetorAPIController();
            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
        }

        public BeneficioColegio getEstatusColegioBeneficioHabilitado()
        {
            return beneficioColegioDAO.get();
        }

        public List<Beneficio> getListaBeneficiosBD()
        {
            return beneficioDAO.getListaBeneficios();
        }

        public string getCodigoCanjeServicio(string uuid_beneficio, string app)
         {
            string functionName = "getCodigoCanjeServicio::";
            // Only records connectivity in the session variables; the result does not change the
            // path taken below.
            if (!CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 0);
            }
            else
            {
                vs.PutInt(vs.HAS_INTERNET, 1);
            }

            // With no stored token, one is requested first; if that request fails or is refused at
            // the retry limit, the empty string means no code was obtained.
            if (string.IsNullOrEmpty(tokenHeader))
            {
                if (!tokenFenbetorAPIController.getTokenServicio(app))
                {
                    return "";
                }
                tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            }

            string codigo = "";
            conn = new Connection3(tokenHeader);
 
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields.Add("uuidbeneficio", uuid_beneficio);
            JObject response = conn.GetFromAPIFenbetorCloud(fields, Connection3.obtenerCodigoBeneficio_url);
            if (response == null)
            {
                return "";
            }

            try
            {
                // The response may carry a renewed token under newToken; updateLocalToken stores
                // it when it differs and otherwise returns the stored one, so the next call uses
                // the current token.
                JToken jToken = response[TokenFenbetorAPI.JSON_TOKEN2];
                tokenHeader = tokenFenbetorAPIController.updateLocalToken(jToken, functionName);
                if (!response.ContainsKey("respuesta")) return "";

                // Expects respuesta.datos.codigo; a missing codigo leaves the result empty, and a
                // missing or non-object respuesta or datos ends in the catch with the same empty
                // result.
                var respuesta = (JObject) response.GetValue("respuesta");
                var datos = (JObject) respuesta.GetValue("datos");
                if (datos.ContainsKey("codigo"))
                {
                    codigo = (string) datos.GetValue("codigo");
                }
            }
            catch (Exception e)
            {
                
            }

            return codigo;
        }
    }

    public class BeneficioColegio 
    {
        public BeneficioColegio()
        {
        }

        public BeneficioColegio(string idColegio, bool habilitado)
        {
            this.idColegio = idColegio;
            this.habilitado = habilitado;
        }

        public string idColegio { get; set; }
        public bool habilitado { get; set; }
    }

    public class Beneficio
    {
        public Beneficio() 
        {

        }

        public Beneficio(string idColegio, string uuid_beneficio, string nombre_beneficio, string descripcion_beneficio)
        {
            this.idColegio = idColegio;
            this.uuid_beneficio = uuid_beneficio;
            this.nombre_beneficio = nombre_beneficio;
            this.descripcion_beneficio = descripcion_beneficio;
        }

        /// <summary>
        /// SQLite primary key, so the local table holds at most one row per benefit uuid.
        /// </summary>
        [PrimaryKey]
        public string uuid_beneficio { get; set; }
        public string idColegio { get; set; }
        public string nombre_beneficio { get; set; }
        public string descripcion_beneficio { get; set; }
    }
}
