/*
 * Runs a delay that fires its callback only after a full timeout passes with no change of the
 * watched descriptor's latest value, because each matching Changed event stops and restarts the
 * delay. Activate subscribes before starting the delay, and Deactivate stops the delay before
 * unsubscribing.
 */
using Selviria.IoM.AppFramework.Core.Timers;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Policies
{
    internal class TelemetryValueChangedTimeoutPolicy : ITelemetryPolicy
    {
        private readonly ILatestValueLookup lookup;
        private readonly IDescriptor descriptor;
        private readonly IDelay timeout;

        public TelemetryValueChangedTimeoutPolicy(ILatestValueLookup lookup, in IDescriptor descriptor, IDelay timeout)
        {
            this.lookup = lookup;
            this.descriptor = descriptor;
            this.timeout = timeout;
        }

        public void Activate()
        {
            lookup.Changed += OnValueChanged;
            timeout.Start();
        }

        public void Deactivate()
        {
            timeout.Stop();
            lookup.Changed -= OnValueChanged;
        }

        private void OnValueChanged(object sender, TelemetryValueChangedEventArgs e)
        {
            // Matching is by reference, so a change reported for an equal but different descriptor
            // instance does not reset the timer.
            if (ReferenceEquals(e.Descriptor, descriptor))
            {
                timeout.Stop();
                timeout.Start();
            }
        }

        public override string ToString()
        {
            return $"Timeout: '{PolicyTrigger.CHANGED}' for descriptor {descriptor.Name}";
        }
    }
}
