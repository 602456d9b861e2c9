/*
 * Manages the school-activity section: it decides from a cloud configuration whether the section
 * is shown, picks the selected student from session storage, and builds the section's web address.
 * The constructor must run first, because it creates the DAO and session helper and reads
 * urlBaseSN4, which the other methods use.
 */
using System;
using System.Collections.Generic;
using Autofac;
using Newtonsoft.Json.Linq;
using ZalvoTra.AL;
using ZalvoTra.DAL;

namespace ZalvoTra
{
    public class ActEscolarController : ControladorSeccionBase
    {
        public const int ID_SECCION = 17;
        public const string CODIGO = "actividad_escolar";

        string urlBaseSN4;
        IUtils utils;

        ActEscolarCloudDAO actEscolarCloudDAO;

        VariablesSesionController vs;

        public ActEscolarController()
        {

            IdSeccion = ID_SECCION;
            Codigo = CODIGO;

            actEscolarCloudDAO = new ActEscolarCloudDAO();

            // The IUtils instance is resolved inside a lifetime scope that is disposed at the end
            // of this block, so only the URL string read from it is kept. If resolution gives
            // null, urlBaseSN4 stays null.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                this.utils = scope.Resolve<IUtils>();

              

                if (this.utils != null)
                {
                    this.urlBaseSN4 = utils.getUrlSN4();
                }

               

            }

            vs = new VariablesSesionController();
           

        }

        public Alumno GetAlumnoSeleccionado(List<Alumno> alumnos)
        {
           
            // -1 is the fallback when no id is stored, and both -1 and -2 select the first
            // student. Example: a stored id of 42 with no student 42 in the list also falls back
            // to the first student, and an empty list gives null.
            int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);

            Alumno alumnoSeleccionado;

            if (idAlumnoSeleccionado == -1 || idAlumnoSeleccionado == -2)
            {

                alumnoSeleccionado = alumnos.Find(x => true);

            }
            else
            {
                alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado) ?? alumnos.Find(x => true);
            }
            return alumnoSeleccionado;
        }

        public ActEscolarCloudConfiguracion getobtenerConfigActEscolarCloud()
        {
            return actEscolarCloudDAO.obtenerConfigActEscolarCloud();
        }

        public override bool mostrarSeccion(bool isEFFM)
        {
            bool mostrarSeccion = true;

            try
            {
                // An enabled configuration with version 1 hides the section. Any exception while
                // reading the configuration shows the section.
                if ((getobtenerConfigActEscolarCloud().habilitado) && (getobtenerConfigActEscolarCloud().version >= 2))
                {
                    mostrarSeccion = true;
                }
                else
                {
                    mostrarSeccion = false;
                }
            }
            catch (Exception )
            {
                mostrarSeccion = true;
            }

            return mostrarSeccion;
        }

        public string obtenerUrlActEscolar(string parameters)
        {
           
          // No separator is added, so parameters follows "actividades" directly; a null urlBaseSN4
          // concatenates as an empty string.
          return urlBaseSN4 + "actividades" + parameters;
        }

        public override void setPosicion(int posicion)
        {
            SeccionesController sc = new SeccionesController();
            sc.updatePosicion(ID_SECCION, posicion);
        }
    }
}
