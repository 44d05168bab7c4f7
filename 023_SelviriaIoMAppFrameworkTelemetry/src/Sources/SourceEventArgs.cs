/*
 * Event data that carries the signal source just registered, set once in the constructor.
 */
using Selviria.IoM.AppFramework.Telemetry.Core.Values;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Sources
{
    public sealed class SourceEventArgs : System.EventArgs
    {
        public SourceEventArgs(ISignalSource source)
        {
            Source = source;
        }

        public ISignalSource Source { get; }
    }
}
