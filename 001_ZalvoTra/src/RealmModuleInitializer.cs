using Realms;
using Realms.Schema;

/// <summary>
/// Registers Realm model types. A Realm model that is not listed here is not part of the default
/// schema.
/// </summary>
internal class RealmModuleInitializer
{
    public static void Initialize()
    {
        // we're just going to load all of the loaded types as to make sure that Realm works for default-loaded types.
        // Types from plugins, referenced assemblies etc will need to be included in this list.
        RealmSchema.AddDefaultTypes(new[] {
            typeof(ZalvoTra.ModelsRealm.VariablesGlobales),
        });  
    }
}
