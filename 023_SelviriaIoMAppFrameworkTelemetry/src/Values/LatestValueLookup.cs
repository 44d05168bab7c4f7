/*
 * Tracks the most recent telemetry value per descriptor by subscribing to a signal source at
 * construction and unsubscribing on dispose. Each received signal overwrites the stored value, and
 * Changed fires only when the comparer finds the old and new values different.
 */
using Selviria.IoM.AppFramework.Core;
using System;
using System.Collections.Generic;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Values
{
    internal class LatestValueLookup : SafeDisposable, ILatestValueLookup
    {
        private readonly ISignalSource signalSource;
        private readonly Dictionary<IDescriptor, ITelemetryValue> latestValues = new Dictionary<IDescriptor, ITelemetryValue>();
        private readonly IEqualityComparer<ITelemetryValue> valueComparer = new SameTelemetryValueEqualityComparer();

        public LatestValueLookup(ISignalSource signalSource)
        {
            this.signalSource = signalSource;
            this.signalSource.Received += OnSignalReceived;
        }
        public event EventHandler<TelemetryValueChangedEventArgs> Changed;

        public ISignalValue<T> Get<T>(IDescriptor<T> descriptor) where T : struct
        {
            if (!latestValues.TryGetValue(descriptor, out var value))
            {
                // An unseen descriptor yields null rather than throwing, so callers can check Has
                // first or test the result.
                return default;
            }
            return value.OfType<T>();
        }

        public bool Has(IDescriptor descriptor)
        {
            return latestValues.ContainsKey(descriptor);
        }

        public IValueLookup ImmutableCopy()
        {
            // The new dictionary is a snapshot, so signals received later do not show up in the
            // returned lookup.
            return new ValueLookup(new Dictionary<IDescriptor, ITelemetryValue>(latestValues));
        }

        protected override void Dispose(bool disposing)
        {
            signalSource.Received -= OnSignalReceived;
        }

        private void OnSignalReceived(object sender, SignalEventArgs e)
        {
            HandleValueChange(e.Descriptor, e.Value);
        }

        private void HandleValueChange(IDescriptor descriptor, ITelemetryValue newValue)
        {
            // On a descriptor's first signal, oldValue stays null and is passed on that way to the
            // comparer and event args.
            latestValues.TryGetValue(descriptor, out var oldValue);
            // The value is stored before raising Changed, so handlers that call Get see the new
            // value.
            latestValues[descriptor] = newValue;

            if (Changed != null && !valueComparer.Equals(oldValue, newValue))
            {
                Changed(this, new TelemetryValueChangedEventArgs(descriptor, oldValue, newValue));
            }
        }
    }
}
