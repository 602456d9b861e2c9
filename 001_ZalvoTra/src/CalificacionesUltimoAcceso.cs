/*
 * Plain record pairing a student, period, grade type and subject with a SeenAt string; it has no
 * logic of its own.
 */
namespace ZalvoTra
{
    public class CalificacionesUltimoAcceso
    {

        public CalificacionesUltimoAcceso() { }

        public int IdAlumno { get; set; }

        public int Periodo { get; set; }

        public string TipoCalificacion { get; set; }

        public int IdAsignatura { get; set; }

        public string SeenAt { get; set; }
    }
}
