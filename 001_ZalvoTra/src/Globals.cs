/*
 * Mutable static fields that any code can read or overwrite, starting at 0 or null.
 */
namespace ZalvoTra
{
    public static class Globals
    {
        public static int idAlumno;
        public static int tipoUsuario;
        public static int idCompanerosSeleccionado;
        public static string padreOMadre;
    }
}
