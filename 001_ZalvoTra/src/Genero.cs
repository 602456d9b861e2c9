/*
 * Pairs a gender name with its UUID; ToString returns the name, so list controls display it.
 */
using SQLite;


namespace ZalvoTra
{
    public class Genero
    {
        public string NombreGenero { get; set; }
        public string UuidGenero { get; set; }

        public Genero()
        {
           
        }

        public Genero(string nombreGenero, string uuidGenero)
        {
            NombreGenero = nombreGenero;
            UuidGenero = uuidGenero;
        }

        public override string ToString()
        {
            return NombreGenero;
        }
    }
}
