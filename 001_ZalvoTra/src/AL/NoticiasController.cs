/*
 * Serves the news section of the app by reading the stored news item and the current user from
 * local data objects. It downloads a file from the API into a local file when a connection is
 * available. It decides whether the section is shown from the stored school record and saves the
 * section's position through SeccionesController.
 */
using Newtonsoft.Json;
using ZalvoTra.NL;
using ZalvoTra.DAL;
using System.Collections.Generic;
using System.IO;
using Autofac;
using Plugin.Connectivity;

namespace ZalvoTra.AL
{
	public class NoticiasController : ControladorSeccionBase
	{
		Connection2 conn;
		UsuarioDAO usuarioDao;
		NoticiasDao noticiasDao;
        IUtils utils;

		public const int ID_SECCION = 1004;
		public const string CODIGO = "noticias";


		public const int TIPO_APODERADO = 1;
		public const int TIPO_ALUMNO = 2;

		public NoticiasController()
        {
			// Sets IdSeccion to ID_SECCION so the base controller identifies this section.
			IdSeccion = ID_SECCION;
            conn = new Connection2();
            usuarioDao = new UsuarioDAO();
            noticiasDao = new NoticiasDao();
            using (AppContainer.Container.BeginLifetimeScope())
            {
                utils = AppContainer.Container.Resolve<IUtils>();
            }
        }

        public Noticias getNoticia()
        {
			return noticiasDao.GetNoticia ();
		}

		public Usuario getSession()
        {
			return usuarioDao.get ();
		}

		//Devuelve ruta descarga del archivo
		public string descargarArchivo (string url)
        {
			// Offline throws DataLayerException with INTERNET_ERROR, while a missing stream
			// returns null, so callers must handle both outcomes.
			if (CrossConnectivity.Current.IsConnected) {
				Stream istream = conn.GetStreamFromAPI2 (url);
				if (istream != null) {
					// Every download is written under the same name "descarga.pdf", and the path
					// from crearArchivo is what gets returned.
					return utils.crearArchivo (istream, "descarga.pdf");
				} else {
					return null;
				}
			} else {
				throw new DataLayerException ("", DataLayerException.INTERNET_ERROR);
			}	
		}

        public override bool mostrarSeccion(bool isEFFM)
        {
			ColegioDAO colegioDAO = new ColegioDAO ();
			// The section's visibility comes only from the PublicaNoticia flag of the stored
			// school record.
			return colegioDAO.get().PublicaNoticia;
		}

        public override void setPosicion(int posicion)
        {
			SeccionesController sc = new SeccionesController ();
			sc.updatePosicion (ID_SECCION, posicion);
		}

        public List<ConfigVisualizacionNoticias> getConfigs()
        {
            return new NoticiasDao().GetConfigs();
        }
    }
}
