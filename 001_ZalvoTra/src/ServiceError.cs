/*
 * Kinds of service failure; None, valued zero, is the default value.
 */
namespace ZalvoTra
{
    public enum ServiceError
    {
        None,
        Internet,
        Server,
        Database
    }
}
