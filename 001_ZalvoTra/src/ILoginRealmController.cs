/*
 * Contract to save a Usuario, returning a bool, and to read one back.
 */
namespace ZalvoTra
{
    public interface ILoginRealmController
    {
        bool guardaDatosUsuarioRealm(Usuario user);

        Usuario retornaUsuarioDesdeRealm();
    }
}
