using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.Discovery;

namespace Selviria.IoM.AppFramework.BLE.Env;

/// <summary>
/// <para>
/// Enables scanning for new peripheral devices
/// </para>
/// <para>
/// Holds functionality for creating new connections to peripherals and their provision
/// </para>
/// </summary>
public interface ISufficientEnvironment : IBleFrameworkEnvironment, IConnectionReferenceRepository
{
    /// <summary>
    /// Scans for any matching peripheral, as opposed to the overload that looks for one known
    /// peripheral.
    /// </summary>
    public Task< DiscoveryResult > FindPeripheral( CancellationToken cancellationToken = default );
    /// <summary>
    /// Find a certain peripheral device and return it's found representation
    /// <para>
    /// In case the peripheral was not found, a second scan will restart the device
    /// lookup. This process is supposed to run as long as it takes
    /// </para>
    /// </summary>
    public Task< DiscoveryResult > FindPeripheral( IBlePeripheral peripheral, CancellationToken cancellationToken = default );
    /// <summary>
    /// Pairs by default; pass AUTO_RECONNECT or BY_USER to mark other causes.
    /// </summary>
    public Task< IConnectionReference > ConnectTo( IBlePeripheral peripheral, ConnectTransitionOptions connectTransitionOptions = ConnectTransitionOptions.INITIAL_PAIRING, CancellationToken cancellationToken = default );
    /// <summary>
    /// Restore old connection from persistent storage. In case a connection could not be restored
    /// <exception cref="Exception"></exception>
    /// </summary>
    public Task RestoreConnectionsFromCache( CancellationToken cancellationToken = default );
}
