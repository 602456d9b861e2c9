/*
 * sqlite-net row type for an entry linked to a record through IdAlumno, with name, email and photo
 * fields for IdProfesor; it has no JSON constructor, so callers set each property directly.
 */
using SQLite;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class Anotaciones
    {

        public Anotaciones()
        {
        }

        [PrimaryKey]
        public int Id { get; set; }
        public int IdAlumno { get; set; }
        public string Fecha { get; set; }
        public string Motivo { get; set; }
        public int IdProfesor { get; set; }
        public string Observacion { get; set; }
        public string Signo { get; set; }
        public string Categoria { get; set; }
        public string NombreComunProf { get; set; }
        public string EmailProf { get; set; }
        public string FotoProf { get; set; }
        public string Dtss { get; set; }
        public string NombreAsignatura { get; set; }
    }
}
