/*
 * Plain row type of ints and strings with no constructor logic. Unlike the Id-keyed row types, it
 * has no [SQLite.PrimaryKey] member, so nothing in this type keeps rows unique.
 */
namespace ZalvoTra
{
    public class InasistenciaHoraAcumulada
    {
        public InasistenciaHoraAcumulada() { }

        public int IdAlumno { get; set; }
        public int IdAsignatura { get; set; }
        public int Periodo { get; set; }
        public string CreatedAt { get; set; }
        public string UpdatedAt { get; set; }
        public int Numero { get; set; }
        public string Dts { get; set; }
        public string NombreInternoAsig { get; set; }
        public int HorasSemanales{ get; set; }
        public int HorasEfectivas { get; set; }

    }
}
