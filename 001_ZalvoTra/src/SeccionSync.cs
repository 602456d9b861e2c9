/*
 * Records when a section was last synced for a period. LastUpdate is kept as text, and
 * SeccionesController.mustSync parses it to decide whether to sync again.
 */
using SQLite;

namespace ZalvoTra
{
    public class SeccionSync
    {
        public SeccionSync() { }

        public SeccionSync(int idSeccion, int periodo, string lastUpdate)
        {
            IdSeccion = idSeccion;
            Periodo = periodo;
            LastUpdate = lastUpdate;
        }

        public int IdSeccion { get; set; }
        public int Periodo { get; set; }
        public string LastUpdate { get; set; }
    }
}
