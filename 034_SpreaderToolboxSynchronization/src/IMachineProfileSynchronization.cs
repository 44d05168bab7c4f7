/*
 * Runs synchronization for one machine profile, given by id, against a mutable context;
 * cancellation is optional.
 */
using System.Threading;
using System.Threading.Tasks;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization
{
    public interface IMachineProfileSynchronization
    {
        Task Perform(IMutableContext context, string machineProfileId, CancellationToken cancellationToken = default);
    }
}
