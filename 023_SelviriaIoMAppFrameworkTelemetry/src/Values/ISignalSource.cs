using Selviria.IoM.AppFramework.Core.InterfaceTemplates;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Values
{
    /// <summary>
    /// Raises Received for every signal value it extracts, together with the signal's descriptor.
    /// </summary>
    public interface ISignalSource : IReceiver<SignalEventArgs>
    {
    }
}
