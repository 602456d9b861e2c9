/*
 * Plain row type for one InasistenciaHoraDetalle record keyed by Id. It carries IdAsignatura and
 * NombreInternoAsig alongside the date and Hora, and does no parsing of its own.
 */
using System;

namespace ZalvoTra
{
    public class InasistenciaHoraDetalle
    {
        public InasistenciaHoraDetalle() { }

        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public string CreatedAt { get; set; }
        public string UpdatedAt { get; set; }
        public int IdAlumno { get; set; }
        public int IdAsignatura { get; set; }
        /// <summary>
        /// Nullable, so readers must check HasValue before using the date.
        /// </summary>
        public DateTime? Fecha { get; set; }
        public string Justificacion { get; set; }
        public int Hora { get; set; }
        public string Observacion { get; set; }
        public string Dts { get; set; }
        public string NombreInternoAsig { get; set; }
        public int HorasSemanalesAsig { get; set; }
        public int HorasEfectivasAsig { get; set; }

        public int NumeroHoras { get; set; }
        public string nombreProfesor { get; set; }
    }
}
