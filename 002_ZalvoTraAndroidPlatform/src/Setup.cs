/*
 * Registers the Android implementations for SQLite access, utilities and the login controller
 * against their interfaces, after the base class's registrations.
 */
using Autofac;
namespace ZalvoTra.AndroidPlatform
{
    public class Setup : AppSetup
    {
        protected override void RegisterDependencies(ContainerBuilder cb)
        {
            base.RegisterDependencies(cb);
            cb.RegisterType<SQLiteAndroid>().As<ISQLite>();
            cb.RegisterType<UtilsInterfaceImplementationAndroid>().As<IUtils>();
            cb.RegisterType<LoginRealmController>().As<ILoginRealmController>();
        }

    }
}
