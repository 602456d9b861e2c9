/*
 * A key/value string pair stored as a local table row, unique by key.
 */
using SQLite;

namespace ZalvoTra
{
    public class VariablesSesion2
    {
        [PrimaryKey]
        public string key { get; set; }
        public string value { get; set; }
    }
}
