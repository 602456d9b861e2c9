/*
 * Sets up a configuration controller from session state: a new VariablesSesionController, the
 * logged-in user from LoginController, and an IUtils resolved from the Autofac container.
 */
using ZalvoTra.AL;
using Autofac;
using ZalvoTra.NL;

namespace ZalvoTra
{
	public class ConfiguracionController
	{
		private static ConfiguracionController instance;

		public const int ID_SECCION = 16;
		public const string CODIGO = "reportar_problema";

		private MenuController menuDataLayer;
		private VariablesSesionController vs;
		private IUtils utils;
		private Usuario user;
		private Connection2 conn = new Connection2();

		public ConfiguracionController()
		{
			vs = new VariablesSesionController();
			user = LoginController.Instance.getSession();

			// The lifetime scope is disposed at the end of the using block, once utils has been
			// resolved.
			using (var scope = AppContainer.Container.BeginLifetimeScope())
			{
				utils = scope.Resolve<IUtils>();
			}
		}
	}
}
