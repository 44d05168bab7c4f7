/*
 * Sends one telemetry message asynchronously; the cancellation token defaults to none, so callers
 * may leave it out.
 */
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Telemetry.Core.Models;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Services
{
    public interface ITelemetryEndpointService
    {
        Task Send(Message message, CancellationToken cancellationToken = default);
    }
}
