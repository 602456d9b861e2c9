/*
 * Records usage entries through an EstadisticaDAO that each controller creates for itself.
 * registrarEstadistica stamps each entry with the current local time and inserts it, while
 * deleteAll and getAll pass straight through to the DAO. The one-argument overload stores an empty
 * Pantalla.
 */
using ZalvoTra.DAL;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ZalvoTra
{
    public class EstadisticasController
    {
        private EstadisticaDAO estadisticaDao;

        public EstadisticasController()
        {
            estadisticaDao = new EstadisticaDAO();
        }

        public void registrarEstadistica(String seccion)
        {
            registrarEstadistica(seccion, "");
        }

        public void registrarEstadistica(String seccion, String pantalla)
        {
            // CreatedAt is text in the es-CL culture's default date format, so any code that
            // parses it back must use that same culture.
            Estadistica estadistica = new Estadistica
                (
                    seccion,
                    pantalla,
                    DateTime.Now.ToString(new CultureInfo("es-CL"))
                );
            estadisticaDao.insert(estadistica);
        }

        public void deleteAll()
        {
            estadisticaDao.deleteAll();
        }

        public List<Estadistica> getAll()
        {
            return estadisticaDao.getAll();
        }
    }
}
