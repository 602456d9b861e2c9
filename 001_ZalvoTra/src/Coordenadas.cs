/*
 * Holds a latitude and longitude pair, both kept as strings.
 */
namespace ZalvoTra
{
    public class Coordenadas
    {
        public string Latitud { get; set; }
        public string Longitud { get; set; }

        public Coordenadas()
        {

        }
    }

}
