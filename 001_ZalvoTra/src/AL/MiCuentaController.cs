/*
 * Runs account-level API calls for the session user: merging another login into the account, and
 * fetching the devices tied to the login into a local cache that GetDisp reads. Both network
 * methods check connectivity first, throw DataLayerException with code 4 when offline, and rethrow
 * any DataLayerException from the call as is. Request tokens are built from the user's role,
 * country code and person id. guardarUsuariosUnificados stores a user locally with no network
 * call.
 */
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using ZalvoTra.DAL;
using ZalvoTra.NL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace ZalvoTra.AL
{
    public class MiCuentaController
    {
        Connection2 conn;
        UsuarioDAO usuarioDao;
        MiCuentaDao miCuentaDao;
        Usuario session;
        LoginController loginDataLayer;
        IUtils utils;
        Usuario user;

        /// <summary>
        /// Reads the session user once, so later calls send the identity that was active at
        /// construction. IUtils is resolved through a short Autofac lifetime scope and kept.
        /// </summary>
        public MiCuentaController()
        {
            conn = new Connection2();
            usuarioDao = new UsuarioDAO(1);
            miCuentaDao = new MiCuentaDao();
            user = LoginController.Instance.getSession();
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                utils = scope.Resolve<IUtils>();
            }
        }

        /// <summary>
        /// Returns the cached device list, which listarDispositivos fills with inserts or updates.
        /// </summary>
        public List<DispositivosAsociados> GetDisp()
        {
            return miCuentaDao.Get();
        }

        /// <summary>
        /// Sends the app user's real login together with the credentials of the account to merge
        /// and the student and family-relation ids. The raw response object goes back to the
        /// caller, which must read its state itself.
        /// </summary>
        public async Task<Newtonsoft.Json.Linq.JObject> unificarCuenta(String login, String password)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    string rol = user.Rol;
                    int idpersona = user.GetIdPersona();
                    String codigopais = user.CodigoPais;


                    JObject dataJson = new JObject();
                    dataJson.Add("usuarioApp", user.LoginReal);
                    dataJson.Add("login", login);
                    dataJson.Add("password", password);
                    dataJson.Add("idalumno", user.IdAlumno.ToString());
                    dataJson.Add("idrelfamiliar", user.IdRelFamiliar);
                    dataJson.Add("rol", rol);
                    dataJson.Add("codigopais", codigopais);
                    JArray tokenArray = utils.getGenericToken(rol, codigopais ,idpersona.ToString());
                    return await conn.PostToAPIAsync(dataJson, Connection2.unificar_cuenta_url, false, tokenArray);

                }
                catch (DataLayerException)
                {
                    throw;
                }
            }
            else
            {
                throw new DataLayerException("", 4);
            }
        }

        /// <summary>
        /// Returns 0 after caching the device list when the response state code is 0. Any other
        /// code is collapsed to 1, so the caller never sees the original code.
        /// </summary>
        public async Task<int> listarDispositivos()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {

                    string rol = user.Rol;
                    int idintranet = user.IdIntranetColegio;
                    int tipo = user.Tipo;
                    int idpersona = user.GetIdPersona();

                    JObject dataJson = new JObject();
                    String login = user.LoginReal;
                    string token = utils.GetDeviceToken();
                    string nombre_dispo = utils.GetNombreDispositivo();
                    dataJson.Add("login", login);
                    dataJson.Add("token", token);
                    dataJson.Add("idintranet", idintranet);
                    dataJson.Add("nombre_disp", nombre_dispo);
                    String codigopais = user.CodigoPais;

                    JArray tokenArray = utils.getGenericToken(rol, codigopais, idpersona.ToString());
                    JObject result = await conn.PostToAPIAsync(dataJson, Connection2.listar_dispositivos_url, false, tokenArray);

                    int estado = (int)result.Value<JObject>("estado").GetValue("codigo");
                    if (estado == 0)
                    {
                        // Each device is deserialized and saved on its own. A failure on one item
                        // is swallowed, so the remaining devices are still cached.
                        foreach (var dispositivo in result["contenido"]["lista"].Children().ToList())
                        {
                            try
                            {
                                var disp = JsonConvert.DeserializeObject<DispositivosAsociados>(dispositivo.ToString(Formatting.None), new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Local });
                                // SpecifyKind only relabels the parsed last-connection time as UTC
                                // and does not shift its clock value.
                                disp.last_conn = DateTime.SpecifyKind(disp.last_conn, DateTimeKind.Utc);
                                miCuentaDao.InsertOrUpdate(disp);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        return estado;
                    }
                    else
                    {
                        return 1;
                    }
                }
                catch (DataLayerException)
                {
                    throw;
                }
            }
            else
            {
                throw new DataLayerException("", 4);
            }
        }

        /// <summary>
        /// Inserts the given user through a new UsuarioDAO built with the same argument as the
        /// constructor's.
        /// </summary>
        public void guardarUsuariosUnificados(Usuario usuario)
        {
            UsuarioDAO daoPapa = new UsuarioDAO(1);
            daoPapa.insertaUsuario(usuario);
        }
    }
}
