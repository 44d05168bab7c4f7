/*
 * Relays another payload source's events unchanged, except that this object becomes the sender. It
 * subscribes in the constructor and never unsubscribes.
 */
using System;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Sources
{
    public sealed class LoggingSource : ITelemetryPayloadSource
    {
        public event EventHandler<TelemetryPayloadEventArgs> Received;

        public LoggingSource(ITelemetryPayloadSource source)
        {
            source.Received += OnReceived;
        }

        private void OnReceived(object sender, TelemetryPayloadEventArgs e)
        {
            Received?.Invoke(this, e);
        }
    }
}
