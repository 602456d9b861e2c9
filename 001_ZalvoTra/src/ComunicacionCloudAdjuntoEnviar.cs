/*
 * Carries an attachment's name, type and b64 strings for sending; the three-argument constructor
 * copies them as given, and the empty one leaves all three null.
 */
namespace ZalvoTra
{
    public class ComunicacionCloudAdjuntoEnviar
    {
        public ComunicacionCloudAdjuntoEnviar() { }

        public ComunicacionCloudAdjuntoEnviar(
            string name, 
            string type, 
            string b64)
        {
            try{ this.name = name; } catch { }
            try { this.type = type; } catch { }
            try { this.b64 = b64; } catch { }
        }
        
        public string name { get; set; }
        public string type { get; set; }
        public string b64 { get; set; }
    }
}
