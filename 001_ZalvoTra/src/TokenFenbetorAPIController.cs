/*
 * Obtains, stores and refreshes the JWT used for the cloud API, keeping at most one token row in
 * the local table by deleting before each insert. getTokenServicio requests a token with the
 * logged-in user's identifiers and a generic session token. It counts failed attempts in the
 * stored row and refuses further requests once MaxRetries is reached, until a call made from login
 * resets the count. Other controllers call updateLocalToken to store renewed tokens from any
 * response, and whenever the stored token changes it copies the uuid and school logo decoded from
 * the token into the local user record.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ZalvoTra.AL;
using ZalvoTra.DAL;
using ZalvoTra.NL;
using Autofac;
using Plugin.Connectivity;

namespace ZalvoTra
{
    public class TokenFenbetorAPIController
    {
        private VariablesSesionController vs;
        private TokenFenbetorAPIDAO tokenFenbetorAPIDAO;
        private Connection2 conn = new Connection2();
        private IUtils utils;
        private Usuario user;

        public TokenFenbetorAPIController()
        {
            tokenFenbetorAPIDAO = new TokenFenbetorAPIDAO();
            vs = new VariablesSesionController();
            // The session user is read once here, so later requests use the identity that was
            // current at construction.
            user = (Usuario)LoginController.Instance.getSession();
            // IUtils is resolved from a scope that is disposed right afterwards; only the resolved
            // instance is kept.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                utils = scope.Resolve<IUtils>();
            }
        }

        private TokenFenbetorAPI getLocalToken()
        {
            return tokenFenbetorAPIDAO.get();
        }

        public string getStringTokenJWT()
        {
            TokenFenbetorAPI tokenFenbetorAPI = tokenFenbetorAPIDAO.get();
            if (tokenFenbetorAPI != null)
            {
                return tokenFenbetorAPI.tokenJWT;
            }
            return "";
        }
        public bool getTokenServicio(string app, bool fromLogin = false)
        {
            string functionName = "getTokenServicio::";

            int retries = 0;
            TokenFenbetorAPI localToken = getLocalToken();
            // Retry example with MaxRetries 2: the stored count is 0 and a request fails, so 1 is
            // stored; the next request fails and 2 is stored; every later call returns false here
            // without contacting the API. This lasts until a call with fromLogin replaces the row,
            // token included, with an empty one at count 0.
            if (localToken != null)
            {
                if (fromLogin)
                {
                    updateRetries(functionName, 0);
                }
                else
                {
                    retries = localToken.Retries;
                    if (retries >= TokenFenbetorAPI.MaxRetries)
                    {
                        return false;
                    }
                }
            }

            if (!CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 0);
                return false;
            }
            else
            {
                vs.PutInt(vs.HAS_INTERNET, 1);
            }

            string idColegio = user.IdIntranetColegio.ToString();
            string tipoPersona = user.Tipo.ToString();
            string tipoUsuario = user.Rol;
            string idPersona = user.GetIdPersona().ToString();
            // For these two app identifiers the person id sent is the user's IdEF instead of
            // GetIdPersona.
            if (app == "cl.fenbetor.pelrefenfamilia" || app == "com.fenbetor.pelrefenfamilia.huawei")
            {
                idPersona = user.IdEF.ToString();
            }
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields.Add("idPersona", idPersona);
            fields.Add("idColegio", idColegio);
            fields.Add("tipoPersona", tipoPersona);
            string countryCode = user.CodigoPais;
            JArray tokenSesion = utils.getGenericToken(tipoUsuario, countryCode, idPersona);
            JObject response = conn.GetFromAPI(fields, Connection2.getTokenFenbetorAPI_URL, tokenSesion);

            // Counts this attempt, so any failure below stores the previous count plus one.
            retries++;

            if (response == null)
            {
                updateRetries(functionName, retries);
                return false;
            }

            try
            {
                JToken jToken = (JToken)response[TokenFenbetorAPI.JSON_TOKEN];
                // An empty token after the update counts as a failure, and any exception while
                // reading the response is counted the same way.
                if (string.IsNullOrEmpty(updateLocalToken(jToken, functionName)))
                {
                    updateRetries(functionName, retries);
                    return false;
                }
            }
            catch (Exception e)
            {
                updateRetries(functionName, retries);
                return false;

            }
            return true;
        }

        /// <summary>
        /// Replaces the stored row with one holding an empty token and the given count, so the
        /// previous token is discarded along with the old count.
        /// </summary>
        private void updateRetries(string functionName, int retries)
        {
            tokenFenbetorAPIDAO.deleteAll();
            TokenFenbetorAPI tokenFenbetorAPI = new TokenFenbetorAPI("", retries);
            tokenFenbetorAPIDAO.insert(tokenFenbetorAPI);
        }

        public bool thereIsError(JToken jToken, string functionName)
        {
            // True only for a present, non-null token that converts to boolean true; token types
            // that cannot convert throw on the cast.
            if (jToken != null && jToken.Type != JTokenType.Null && (bool)jToken == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public string updateLocalToken(JToken _token, string functionName)
        {
            TokenFenbetorAPI localToken = getLocalToken();
            TokenFenbetorAPI newToken = localToken;
            // A null or JSON-null token leaves the stored token in place. A new token is stored
            // with zero retries only if none exists or its text differs, which also resets the
            // failure count.
            if (_token != null && _token.Type != JTokenType.Null)
            {
                newToken = new TokenFenbetorAPI(_token, 0);

                if (localToken == null || newToken.tokenJWT != localToken.tokenJWT)
                {
                    tokenFenbetorAPIDAO.deleteAll();
                    tokenFenbetorAPIDAO.insert(newToken);
                    updateUserUUID_Local(newToken.tokenJWT);
                }
            }
            return newToken.tokenJWT;
        }

        /// <summary>
        /// Decodes the stored token and returns clienteActual.uuid; any exception along the way
        /// yields the empty string.
        /// </summary>
        public string getUuidClienteFromToken()
        {
            string sUuid = string.Empty;
            try
            {
                string strToken = this.getStringTokenJWT();
                JObject data = Util.GetDataToken(strToken);
                JObject clienteActual = (JObject)data.GetValue("clienteActual");
                JToken uuid = clienteActual["uuid"];
                sUuid = uuid.ToString();
            }
            catch (Exception e)
            {
            }
            return sUuid;
        }

        private void updateUserUUID_Local(string strToken)
        {
            string sUuid = string.Empty;
            string logoColegio = string.Empty;
            try
            {
                JObject data = Util.GetDataToken(strToken);
                // Both values are read in one try block, so a missing top-level uuid also leaves
                // the logo unread.
                sUuid = data.GetValue("uuid").ToString();
                logoColegio = (string)((JObject)data.GetValue("clienteActual")).SelectToken("logo");
            }
            catch (Exception e)
            {
            }

            if (!string.IsNullOrEmpty(sUuid) || !string.IsNullOrEmpty(logoColegio))
            {
                // Only fields that are non-empty and differ from the stored user are changed, and
                // the row is written only when at least one of them changed.
                UsuarioDAO userDao = new UsuarioDAO(1);
                Usuario user = userDao.get();
                bool changedSth = false;

                if (!string.IsNullOrEmpty(sUuid) && user.Uuid != sUuid)
                {
                    changedSth = true;
                    user.Uuid = sUuid;
                }

                if (!string.IsNullOrEmpty(logoColegio) && user.LogoColegioURL != logoColegio)
                {
                    changedSth = true;
                    user.LogoColegioURL = logoColegio;
                }

                if (changedSth)
                {
                    userDao.actualizaSeleccionado(user);
                }
            }
        }
    }
}
