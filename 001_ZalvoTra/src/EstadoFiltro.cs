/*
 * Pairs a uuid with an estado text, both given to its one constructor.
 */
using SQLite;
using System.Net.Http;

namespace ZalvoTra
{
    public class EstadoFiltro
    {
        public string Uuid { get; set; }
        public string Estado { get; set; }

        public EstadoFiltro(string uuid, string estado)
        {
            Uuid = uuid;
            Estado = estado;
        }
    }
}
