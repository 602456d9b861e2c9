/*
 * SQLite row of three strings, Seccion, Pantalla and CreatedAt, keyed by a nullable Id that the
 * three-argument constructor sets to null.
 */
using SQLite;
using System;

namespace ZalvoTra
{
    public class Estadistica
    {

        public Estadistica() { }

        public Estadistica(String seccion, String pantalla, String createdAt)
        {
            Id = null;
            this.Seccion = seccion;
            this.Pantalla = pantalla;
            this.CreatedAt = createdAt;
        }

        [PrimaryKey]
        public int? Id { get; set; }

        public string Seccion { get; set; }

        public string Pantalla { get; set; }

        public string CreatedAt { get; set; }
    }
}
