/*
 * Builds an Autofac container after letting a subclass register services in RegisterDependencies;
 * AppContainer.Container can hold the result.
 */
using Autofac;

namespace ZalvoTra
{
	public static class AppContainer
	{
		public static IContainer Container { get; set; }
	}

	public class AppSetup
	{
		public IContainer CreateContainer()
		{
			var cb = new ContainerBuilder();
			RegisterDependencies(cb);
			return cb.Build();
		}

		/// <summary>
		/// The base version registers nothing, so the container it builds is empty.
		/// </summary>
		protected virtual void RegisterDependencies(ContainerBuilder cb)
		{
		}
	}
}
