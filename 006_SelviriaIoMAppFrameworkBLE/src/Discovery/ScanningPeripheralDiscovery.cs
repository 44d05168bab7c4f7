using Selviria.IoM.AppFramework.BLE.Configuration;
using Selviria.IoM.AppFramework.Core.Configuration;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Selviria.IoM.AppFramework.BLE.Discovery;

/// <summary>
/// Finds peripherals with a plain scan of the adapter, for platforms without a pairing dialog of
/// their own. The first device whose name matches the configured discovery pattern (or, when
/// rediscovering, whose id is the known one) ends the scan; a scan lasts at most the configured
/// discovery timeout.
/// </summary>
internal sealed class ScanningPeripheralDiscovery : IBlePeripheralDiscovery
{
    private readonly IAdapter adapter;
    private readonly IBlePeripheralCollection peripherals;
    private readonly IBleConfigurationSection configuration;

    public ScanningPeripheralDiscovery(IAdapter adapter, IBlePeripheralCollection peripherals, IConfigurationCollection configurationCollection)
    {
        this.adapter = adapter;
        this.peripherals = peripherals;
        configuration = configurationCollection.GetSection<IBleConfigurationSection>();
    }

    public Task<DiscoveryResult> FindPeripheral(CancellationToken cancellationToken = default)
        => Scan(device => device.Name != null && configuration.DiscoveryNamePattern.IsMatch(device.Name), cancellationToken);

    public Task<DiscoveryResult> FindPeripheral(IBlePeripheral rediscoverPeripheral, CancellationToken cancellationToken = default)
        => Scan(device => device.Id == rediscoverPeripheral.Id, cancellationToken);

    public IBlePeripheral? GetKnownDevice(Guid deviceId)
    {
        IDevice? device = adapter.GetKnownDevicesByIds(new[] { deviceId }).FirstOrDefault();
        return device == null ? null : peripherals.Wrap(device);
    }

    private async Task<DiscoveryResult> Scan(Func<IDevice, bool> matches, CancellationToken cancellationToken)
    {
        IDevice? found = null;
        using var stopScan = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        void OnDeviceDiscovered(object? sender, DeviceEventArgs e)
        {
            if (found != null) return;
            found = e.Device;
            stopScan.Cancel();
        }

        adapter.ScanTimeout = (int)configuration.DiscoveryTimeout.TotalMilliseconds;
        // Both enums list the same modes in the same order.
        adapter.ScanMode = (ScanMode)configuration.ScanMode;
        adapter.DeviceDiscovered += OnDeviceDiscovered;
        try
        {
            await adapter.StartScanningForDevicesAsync(deviceFilter: matches, cancellationToken: stopScan.Token).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            adapter.DeviceDiscovered -= OnDeviceDiscovered;
        }

        if (found != null)
        {
            return new PeripheralFound(peripherals.Wrap(found));
        }

        return new NoPeripheralFound(cancellationToken.IsCancellationRequested ? NoPeripheralFound.Detail.Canceled : NoPeripheralFound.Detail.NotFound);
    }
}
