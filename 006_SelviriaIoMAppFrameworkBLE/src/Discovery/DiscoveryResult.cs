namespace Selviria.IoM.AppFramework.BLE.Discovery;

/// <summary>
/// Outcome of a peripheral discovery: either <see cref="PeripheralFound"/> or <see cref="NoPeripheralFound"/>.
/// </summary>
public abstract class DiscoveryResult
{
}

public sealed class PeripheralFound : DiscoveryResult
{
    public PeripheralFound( IBlePeripheral peripheral )
    {
        Peripheral = peripheral;
    }

    public IBlePeripheral Peripheral { get; }
}

public sealed class NoPeripheralFound : DiscoveryResult
{
    public NoPeripheralFound( Detail reason )
    {
        Reason = reason;
    }

    public Detail Reason { get; }

    public enum Detail
    {
        /// <summary>
        /// The discovery ended without a matching peripheral.
        /// </summary>
        NotFound,
        /// <summary>
        /// The user or the caller stopped the discovery.
        /// </summary>
        Canceled,
        /// <summary>
        /// The platform failed to run the discovery.
        /// </summary>
        Error
    }
}
