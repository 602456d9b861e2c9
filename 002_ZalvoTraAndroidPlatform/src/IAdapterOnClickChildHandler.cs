/*
 * Callback contract with one parameterless onClick method for click notifications.
 */
namespace ZalvoTra.AndroidPlatform
{
    public interface IAdapterOnClickChildHandler
    {
        void onClick();
    }
}
