/*
 * A timestamped telemetry value that carries a typed struct payload; T is covariant.
 */
namespace Selviria.IoM.AppFramework.Telemetry.Core.Values
{
    public interface ISignalValue<out T> : ITelemetryValue where T : struct
    {
        T Value { get; }
    }
}
