/*
 * Scans for a peripheral, either any matching one or a given peripheral to find again, and looks
 * up a known device by id, a lookup whose result may be null.
 */
namespace Selviria.IoM.AppFramework.BLE.Discovery;

internal interface IBlePeripheralDiscovery
{
    public Task< DiscoveryResult > FindPeripheral( CancellationToken cancellationToken = default );
    public Task< DiscoveryResult > FindPeripheral( IBlePeripheral rediscoverPeripheral, CancellationToken cancellationToken = default );
    public IBlePeripheral? GetKnownDevice( Guid deviceId );
}
