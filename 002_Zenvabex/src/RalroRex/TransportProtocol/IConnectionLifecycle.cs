using Zenvabex.API.J1939;

namespace RalroRex.TransportProtocol
{
    /// <summary>
    /// Creates the connection to a bus client and releases it again.
    /// </summary>
    public interface IConnectionLifecycle<T>
    {
        T Open(J1939Name name);

        void Close(T connection);
    }
}
