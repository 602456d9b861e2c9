/*
 * Plain row type keyed by IdAlumno, with no JSON parsing of its own. Several figures are ints,
 * while the Porc and Total values are strings, so any arithmetic on them needs parsing first.
 */
namespace ZalvoTra
{
    public class EncabezadoConducta
    {
        public EncabezadoConducta() { }

        /// <summary>
        /// As the primary key, IdAlumno lets a table keep only one row per IdAlumno value.
        /// </summary>
        [SQLite.PrimaryKey]
        public int IdAlumno { get; set; }

        public string CreatedAt { get; set; }
        public string UpdatedAt { get; set; }
        public int AnotNeg { get; set; }
        public int AnotPos { get; set; }
        public int AnotNeutra { get; set; }
        public int Suspensiones { get; set; }
        public int Castigos { get; set; }
        public int Atrasos { get; set; }
        public string PorcAsist { get; set; }
        public string TotalInasistencias { get; set; }
        public string Dts { get; set; }

        public string PorcentajeAsistenciaPeriodo1 { get; set; }
        public string PorcentajeAsistenciaPeriodo2 { get; set; }
        public string PorcentajeAsistenciaPeriodo3 { get; set; }
        public string PorcentajeAsistenciaPeriodo4 { get; set; }
        public string PorcentajeAsistenciaPeriodo5 { get; set; }

        public string PorcentajeAsistenciaAlDia { get; set; }
        public string TotalInasistenciasAlDia { get; set; }

        /// <summary>
        /// Stored as a plain int. Casting it to tipoInasistencia maps 1, 2 and 3 to the members,
        /// while 0, the default on a fresh object, matches none of them.
        /// </summary>
        public int ModoAsistencia { get; set; }

        /// <summary>
        /// Values of ModoAsistencia: daily absences, hourly detail, accumulated hours.
        /// </summary>
        public enum tipoInasistencia { Diaria = 1, HoraDetalle = 2, Hora = 3 }

    }
}
