/*
 * Plain holder of a person's fields with no logic of its own; Nivel is nullable, so an absent
 * level stays distinct from 0.
 */
namespace ZalvoTra
{
    public class Persona
    {
        public int Id { get; set; }
        public int Tipo { get; set; }
        public string Nombre { get; set; }
        public int? Nivel { get; set; }
        public string Foto { get; set; }
        public string Curso { get; set; }
        public string ApPaterno { get; set; }
    }
}
