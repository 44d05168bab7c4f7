/*
 * Declares Start, which takes an optional cancellation token, and Stop.
 */
using System.Threading;

namespace Selviria.IoM.AppFramework.Core.Timers
{
    public interface IRuntimeControlled
    {
        void Start(CancellationToken cancellationToken = default);
        void Stop();
    }
}
