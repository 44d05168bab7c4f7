using Selviria.IoM.AppFramework.Core.InterfaceTemplates;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Sources
{
    /// <summary>
    /// Raises Received for every vehicle message that may carry telemetry signals.
    /// </summary>
    public interface ITelemetryPayloadSource : IReceiver<TelemetryPayloadEventArgs>
    {
    }
}
