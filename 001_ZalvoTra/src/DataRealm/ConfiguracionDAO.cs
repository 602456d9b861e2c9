/*
 * Builds a Realm configuration for the default database file at schema version 1 and opens an
 * instance with it for the DAOs.
 */
using Realms;

namespace ZalvoTra.DataRealm
{
    public class ConfiguracionDAO
    {
        public static Realm ConfiguracionRealm()
        {
            return Realm.GetInstance(Configuracion());
        }

        public static RealmConfiguration Configuracion()
        {
            var configuration = new RealmConfiguration();
            configuration.SchemaVersion = 1;

            return configuration;
        }
    }
}
