/*
 * Creates a client for the remote API interface given as T.
 */
namespace SpreaderToolbox.Synchronization.Remote
{
    public interface IApiFactory
    {
        T Create<T>();
    }
}
