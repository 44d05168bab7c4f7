/*
 * The common base of telemetry values, giving only the time the value was received.
 */
using System;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Values
{
    public interface ITelemetryValue
    {
        DateTimeOffset ReceivedAt { get; }
    }
}
