/*
 * Base for section controllers: an id, a code, and abstract visibility and position hooks.
 */
namespace ZalvoTra
{
	public abstract class ControladorSeccionBase
	{
		public int IdSeccion;
		public string Codigo;
		public abstract bool mostrarSeccion (bool isEFFM);
		public abstract void setPosicion (int posicion);
	}
}
