/*
 * Awaitable single-argument callback contract, contravariant in its parameter type.
 */
using System.Threading.Tasks;

namespace Selviria.IoM.Messaging
{
    internal interface IAsyncInvokable<in T>
    {
        Task Invoke(T param);
    }
}
