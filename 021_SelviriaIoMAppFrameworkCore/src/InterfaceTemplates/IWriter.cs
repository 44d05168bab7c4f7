/*
 * Declares an asynchronous, cancellable write of one message that returns a Boolean result.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Core.InterfaceTemplates
{
    public interface IWriter<in T>
    {

        Task<bool> Write(T message, CancellationToken cancellationToken = default);
    }
}
