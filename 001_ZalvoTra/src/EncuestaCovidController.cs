/*
 * Section controller for the survey. It fixes the section id and code, decides visibility from the
 * locally stored cloud configuration, builds the survey URL from a base resolved once at
 * construction, and saves the section's display position.
 */
using Autofac;
using Newtonsoft.Json.Linq;
using ZalvoTra.DAL;

namespace ZalvoTra
{
    public class EncuestaCovidController : ControladorSeccionBase
    {
        public const int ID_SECCION = 19;
        public const string CODIGO = "encuesta_covid";


        IUtils utils;
        string urlBaseSN4;
        EncuestaCovidDao encuestaCovidDao;

        public EncuestaCovidController()
        {
            IdSeccion = ID_SECCION;
            Codigo = CODIGO;
            this.encuestaCovidDao = new EncuestaCovidDao();


            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                utils = scope.Resolve<IUtils>();

                // If no IUtils is resolved, urlBaseSN4 stays null, and the built URL then starts
                // directly with the path.
                if (utils != null)
                {
                    urlBaseSN4 = utils.getUrlSN4();
                }
            }
        }

        public EncuestaCovidCloudConfiguration getobtienerConfigEncuestaCloud()
        {
            return encuestaCovidDao.obtenerConfigActEscolarCloud();
        }

        public override bool mostrarSeccion(bool isEFFM)
        {
            bool mostrarSeccion = true;
            // This reads the stored row directly, so a configuration must have been saved before
            // the method is called.
            if (this.getobtienerConfigEncuestaCloud().habilitado)
            {
                mostrarSeccion = true;

            }
            else
            {
                mostrarSeccion = false;
            }
            return mostrarSeccion;

        }

        public string obtenerUrlEncuestaCovid()
        {
            // The query string ends with an empty app value.
            return urlBaseSN4 + "encuesta_covid?app=";
        }

        public override void setPosicion(int posicion)
        {
            SeccionesController sc = new SeccionesController();
            // The position is persisted under this section's fixed id, 19.
            sc.updatePosicion(ID_SECCION, posicion);

        }

    }
}
