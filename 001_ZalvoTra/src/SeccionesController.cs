/*
 * Keeps the local menu sections in step with the server and decides when each section needs
 * another sync. update walks the JSON list, pairs each entry with the stored Seccion of the same
 * id, saves it and reports whether anything rendered changed. It then stores a fixed news section
 * and four built-in sections, in order, each positioned after the sections already stored. Sync
 * timing uses SeccionSync rows keyed by section and period, holding the last update as a string.
 * The other public methods pass straight through to SeccionDao.
 */
using Newtonsoft.Json.Linq;
using ZalvoTra.DAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoTra
{
    public class SeccionesController
    {

        /// <summary>
        /// Shared by the public methods; the llenar helpers create their own SeccionDao instances.
        /// </summary>
        SeccionDao seccionDao;

        public SeccionesController()
        {
            seccionDao = new SeccionDao();
        }

        /// <summary>
        /// Returns true when any incoming section differs from its stored copy in what
        /// EqualsToRender compares, which tells the caller to rebuild the main page. fromMenu is
        /// passed on to the Seccion constructor.
        /// </summary>
        public bool update(JToken secciones, bool fromMenu = false)
        {
            bool shouldRestartMainPage = false;

            foreach (JToken sJson in secciones)
            {
                int id;
                try
                {
                    // A missing or non-numeric id becomes -1 for the lookup below.
                    id = (int)sJson["id"];

                }
                catch
                {
                    id = -1;
                }


                Seccion seccionEntity = seccionDao.getById(id);
                Seccion seccion = new Seccion(sJson, seccionEntity, fromMenu);

                // Entries whose built Seccion ends up with Id -1 are neither compared nor saved.
                if (seccion.Id != -1)
                {
                    // A server section named "Noticias" is always put at position 5, replacing the
                    // position it carried.
                    if (seccion.Nombre == "Noticias")
                    {
                        seccion.Posicion = 5;
                    }

                    // One differing section is enough to set the flag, and later sections never
                    // clear it.
                    if (!seccion.EqualsToRender(seccionEntity))
                    {
                        shouldRestartMainPage = true;
                    }
                    seccionDao.insert(seccion);
                }

            }
            // A "Noticias" section built from 1001 is written on every call, whatever the server
            // sent.
            seccionDao.insert(new Seccion(1001, "Noticias", 1001));


            // Actividad Escolar
            llenarSeccionActEscolar(17);

            // Mapas de Aprendizaje
            llenarSeccionMapasAprendizaje(18);

            // Encuesta COVID
            llenarSeccionEncuestaCovid(19);

            // Encuesta Retiros
            llenarSeccionSalidaAlumnos(20);


            return shouldRestartMainPage;
        }

        /// <summary>
        /// Loads, changes and saves the section; with no section of that id, s is null and setting
        /// Posicion throws.
        /// </summary>
        public void updatePosicion(int id, int posicion)
        {
            Seccion s = seccionDao.getById(id);
            s.Posicion = posicion;
            seccionDao.insert(s);
        }

        public int UpdateNovedadByPosicion(int posicionEnMenu, bool novedad)
        {
            return seccionDao.UpdateNovedadByPosicion(posicionEnMenu, novedad);
        }
        public int UpdateNovedadById(int idSeccion, bool novedad)
        {
            return seccionDao.UpdateNovedadById(idSeccion, novedad);
        }

        public int UpdateSecciones(List<Seccion> secciones)
        {
            return seccionDao.UpdateAll(secciones);
        }


        /// <summary>
        /// Registra la ultima actualizacion de la sección
        /// </summary>
        /// <param name="idSeccion">Id de la sección</param>
        /// <param name="lastUpdate">Datetime en formato string</param>
        public void setLastUpdate(int idSeccion, string lastUpdate, int periodo = 0)
        {
            // The row is keyed by section and period; callers that pass no period use 0.
            SeccionSync seccionSync = new SeccionSync(idSeccion,periodo, lastUpdate);
            seccionDao.insertSync(seccionSync);
        }

        /// <summary>
        /// Obtiene una sección por su id
        /// </summary>
        /// <param name="idSeccion">id de la sección</param>
        /// <returns></returns>
        public Seccion getById(int idSeccion)
        {
            return seccionDao.getById(idSeccion);
        }

        public Seccion GetByPosicion(int posicion)
        {
            return seccionDao.GetByPosicion(posicion);

        }

        public List<Seccion> GetSecciones()
        {
            return seccionDao.GetAll();
        }

        /// <summary>
        /// Excludes actividad_escolar and the built-ins placed after it, so its count minus one
        /// indexes the last other section in GetSecciones.
        /// </summary>
        public List<Seccion> GetSeccionesParaPosicionActividades()
        {
            return seccionDao.GetAll().Where((s) => s.Nombre != "mapas" && s.Nombre != "actividad_escolar" && s.Nombre!= "encuesta_covid" && s.Nombre != "retiros").ToList();
        }

        public List<Seccion> GetSeccionesParaPosicionMapas()
        {
            return seccionDao.GetAll().Where((s) => s.Nombre != "mapas" && s.Nombre != "encuesta_covid" && s.Nombre != "retiros").ToList();
        }

        public List<Seccion> GetSeccionesParaPosicionEncuestaCovid()
        {
            return seccionDao.GetAll().Where((s) => s.Nombre != "encuesta_covid" && s.Nombre != "retiros").ToList();
        }

        public List<Seccion> GetSeccionesParaPosicionSalidaAlumnos()
        {
            return seccionDao.GetAll().Where((s) => s.Nombre != "retiros").ToList();
        }

        public List<Seccion> GetAllSecciones()
        {
            return seccionDao.GetSecciones();
        }

        public List<Seccion> GetSeccionesConNovedades()
        {
            return seccionDao.GetSeccionesConNovedades();
        }




        /// <summary>
        /// Decide si se debe actualizar la sección
        /// </summary>
        /// <param name="idSeccion">id de la seción</param>
        /// <returns>bool</returns>
        public bool mustSync(int idSeccion, int periodo = 0)
        {
            // Returns true when the section or its sync row is missing, when no time was recorded,
            // or when the stored time cannot be parsed. Otherwise it is true only once more than
            // FrecuenciaMaximaDeActualizacion hours have passed. For example, 2 hours gives
            // 7,200,000 ms, so a sync 90 minutes ago returns false and one 3 hours ago returns
            // true.
            Seccion seccion = getById(idSeccion);
            SeccionSync sync = seccionDao.getSync(idSeccion, periodo);

            if (seccion != null && sync != null 
                && sync.LastUpdate != null)
            {
                // Hours are turned into milliseconds in int arithmetic, which stays in range up to
                // 596 hours.
                int milis = seccion.FrecuenciaMaximaDeActualizacion * 60 * 60 * 1000;

                bool mustSync;
                try
                {

                    // DateTime.Parse reads the string with the current culture; a failed parse
                    // lands in the catch and forces a sync.
                    DateTime lastUpdate = DateTime.Parse(sync.LastUpdate);
                    TimeSpan difference = DateTime.Now - lastUpdate;

                    mustSync = difference.TotalMilliseconds > milis;
                }
                catch(Exception)
                {
                    mustSync = true;
                }

                return mustSync;
            }
            return true;
        }

        /// <summary>
        /// Runs the same checks as mustSync without the time comparison: true only when both the
        /// section and a sync row with a recorded time exist.
        /// </summary>
        public bool sectionHaveSyncConfig(int idSeccion, int periodo = 0)
        {
            Seccion seccion = getById(idSeccion);
            SeccionSync sync = seccionDao.getSync(idSeccion, periodo);

            if (seccion != null && sync != null
                && sync.LastUpdate != null)
            {
                return true;
            }
            return false;

        }

        private void llenarSeccionActEscolar(int posicion)
        {
            // The incoming posicion is overwritten. For example, with 6 sections other than the
            // four built-ins, it reads GetSecciones()[5] and places actividad_escolar one past
            // that section's Posicion. This relies on those sections coming first in GetAll's
            // order.
            posicion = GetSecciones()[GetSeccionesParaPosicionActividades().Count - 1].Posicion + 1;
            Seccion newSeccion = new Seccion();
            newSeccion.Id = 17;
            newSeccion.Nombre = "actividad_escolar";
            newSeccion.Orden = 17;
            newSeccion.Posicion = posicion;

            SeccionDao seccionDao = new SeccionDao();
            seccionDao.insert(newSeccion);

        }

        private void llenarSeccionMapasAprendizaje(int posicion)
        {
            // actividad_escolar now counts as well, so once it has been stored the index moves one
            // further and mapas lands after it; 7 sections give index 6.
            posicion = GetSecciones()[GetSeccionesParaPosicionMapas().Count - 1].Posicion + 1;
            Seccion newSeccion = new Seccion();
            newSeccion.Id = 18;
            newSeccion.Nombre = "mapas";
            newSeccion.Orden = 18;
            newSeccion.Posicion = posicion;

            SeccionDao seccionDao = new SeccionDao();
            seccionDao.insert(newSeccion);
        }

        private void llenarSeccionEncuestaCovid(int posicion)
        {
            // Also counts mapas, so the covid survey follows the built-in stored just before it;
            // update must call these helpers in this order.
            posicion = GetSecciones()[GetSeccionesParaPosicionEncuestaCovid().Count - 1].Posicion + 1;
            Seccion newSeccion = new Seccion();
            newSeccion.Id = 19;
            newSeccion.Nombre = "encuesta_covid";
            newSeccion.Orden = 19;
            newSeccion.Posicion = posicion;

            SeccionDao seccionDao = new SeccionDao();
            seccionDao.insert(newSeccion);
        }

        private void llenarSeccionSalidaAlumnos(int posicion)
        {
            // Counts every section but retiros, so it goes one past the last section in
            // GetSecciones order.
            posicion = GetSecciones()[GetSeccionesParaPosicionSalidaAlumnos().Count - 1].Posicion + 1;
            Seccion newSeccion = new Seccion();
            newSeccion.Id = 20;
            // The name is "retiros", which the filter helpers exclude from their counts.
            newSeccion.Nombre = "retiros";
            newSeccion.Orden = 20;
            newSeccion.Posicion = posicion;

            SeccionDao seccionDao = new SeccionDao();
            seccionDao.insert(newSeccion);
        }
    }
}
