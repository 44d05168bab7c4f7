/*
 * One synchronization step run against a mutable context. Here the cancellation token is required.
 */
using System.Threading;
using System.Threading.Tasks;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization
{
    public interface ISynchronization
    {
        Task Perform(IMutableContext context, CancellationToken cancellationToken);
    }
}
