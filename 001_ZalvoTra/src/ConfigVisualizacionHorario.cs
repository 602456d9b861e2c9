using SQLite;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    //******************************************
    // Clase ConfigVisualizacionHorario
    //******************************************
    public class ConfigVisualizacionHorario
    {
        /// <summary>
        /// Parameterless constructor for SQLite-net when it materializes rows.
        /// </summary>
        public ConfigVisualizacionHorario()
        {

        }

        /// <summary>
        /// Each field is read in its own try, so a missing or non-numeric value leaves only that
        /// property at 0 and the rest still load.
        /// </summary>
        public ConfigVisualizacionHorario(JToken json)
        {
            // CONFIGURACIÓN PARA VISUALIZAR EL HORARIO DE UN DETERMINADO NIVEL
            //(todos los alumnos del mismo nivel obtienen esta configuracion)

            try
            {
                this.Nivel = (int)json["horario_nivel"];
            }
            catch { }

            try
            {
                this.Publicar = (int)json["horario_publicar"];
            }
            catch { }

            try
            {
                //VER BLOQUES //// este parametro indica si se deben o no ver los bloques asignados
                this.VerBloques = (int)json["horario_verbloques"];
            }
            catch { }

        }

        /// <summary>
        /// One row per grade; every student at that grade shares these settings.
        /// </summary>
        [PrimaryKey]
        public int Nivel { get; set; }
        public int Publicar { get; set; }
        public int VerBloques { get; set; } // Indica si se deben ver o no los bloques asignados a las asignaturas
    }
}
