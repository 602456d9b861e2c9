/*
 * Holds only a period name, with no other members or behaviour.
 */
using Newtonsoft.Json;
using ZalvoTra.DAL;
using SQLite;

namespace ZalvoTra
{
    public class PeriodoBase
    {
        public string Nombre { get; set; }
    }
}
