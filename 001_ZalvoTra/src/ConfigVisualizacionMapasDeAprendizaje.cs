/*
 * Table row holding one student's learning-map publish flag, keyed by IdAlumno so that each
 * student has at most one row.
 */
using ZalvoTra.DAL;
using SQLite;

namespace ZalvoTra
{
    public class ConfigVisualizacionMapasDeAprendizaje
    {

        [PrimaryKey]
        public string IdAlumno { get; set; }
        public bool Publicar { get; set; }

        public ConfigVisualizacionMapasDeAprendizaje()
        {

        }

        public ConfigVisualizacionMapasDeAprendizaje(string idAlumno, bool publica)
        {
            this.IdAlumno = idAlumno;
            this.Publicar = publica;
        }

    }
}
