/*
 * Runs a delay that fires its callback only after a full timeout passes with no signal for the
 * watched descriptor, because each matching Received event stops and restarts the delay. Activate
 * subscribes before starting the delay, and Deactivate stops the delay before unsubscribing.
 */
using Selviria.IoM.AppFramework.Core.Timers;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Policies
{
    internal class DescriptorReceivedTimeoutPolicy : ITelemetryPolicy
    {
        private readonly ISignalSource signalSource;
        private readonly IDescriptor descriptor;
        private readonly IDelay timeout;

        public DescriptorReceivedTimeoutPolicy(ISignalSource signalSource, in IDescriptor descriptor, IDelay timeout)
        {
            this.signalSource = signalSource;
            this.descriptor = descriptor;
            this.timeout = timeout;
        }

        public void Activate()
        {
            signalSource.Received += OnSignalReceived;
            timeout.Start();
        }

        public void Deactivate()
        {
            timeout.Stop();
            signalSource.Received -= OnSignalReceived;
        }

        private void OnSignalReceived(object sender, SignalEventArgs e)
        {
            // Matching is by reference, so only the same descriptor instance resets the timer, not
            // an equal copy.
            if (ReferenceEquals(e.Descriptor, descriptor))
            {
                timeout.Stop();
                timeout.Start();
            }
        }

        public override string ToString()
        {
            return $"Timeout: '{PolicyTrigger.RECEIVED}' for descriptor {descriptor.Name}";
        }
    }
}
