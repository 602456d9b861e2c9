/*
 * Plain row type for one InasistenciaDiaria record keyed by Id, with no parsing of its own.
 */
using System;

namespace ZalvoTra
{
    public class InasistenciaDiaria
    {
        public InasistenciaDiaria() { }

        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public string CreatedAt { get; set; }
        public string UpdatedAt { get; set; }
        public int IdAlumno { get; set; }
        /// <summary>
        /// Nullable, so a row can carry no date at all.
        /// </summary>
        public DateTime? Fecha { get; set; }
        public string Observacion { get; set; }
        public string Justificacion { get; set; }
        public string Dts { get; set; }
    }
}
