/*
 * A value lookup that also raises Changed events and can produce a separate IValueLookup through
 * ImmutableCopy.
 */
using System;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Values
{
    public interface ILatestValueLookup : IValueLookup
    {
        event EventHandler<TelemetryValueChangedEventArgs> Changed;

        IValueLookup ImmutableCopy();
    }
}
