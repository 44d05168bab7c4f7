using System.Text;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Spreader;

namespace Selviria.IoM.AppFramework.BLE.Tests;

/// <summary>
/// A CAN2BT gateway for the tests: it answers each command with OK, echoes each CAN frame written
/// to it and sends status frames when asked.
/// </summary>
internal sealed class TestPeripheral : IDevice
{
    private readonly IService[] services;

    public TestPeripheral(string name)
    {
        Name = name;
        Commands = new SimulatedCharacteristic("f18d67ae-cadc-11e3-aacb-1a514932ac01");
        Commands.Written = _ => Commands.Notify(Encoding.ASCII.GetBytes("P_OK\r\n"));
        var canReceive = new SimulatedCharacteristic("0AF10FED-6377-4D41-A6E0-A1E6B3799401");
        var canTransmit = new SimulatedCharacteristic("0AF10FED-6377-4D41-A6E0-A1E6B3799402") { Written = frame => { CanFrames.Enqueue(frame); canReceive.Notify(frame); } };
        services = new IService[]
        {
            new SimulatedService("f18d63ae-cadc-11e3-aacb-1a514932ac01", this, Commands),
            new SimulatedService("0AF10FED-6377-4D41-A6E0-A1E6B3799400", this, canReceive, canTransmit)
        };
    }

    public SimulatedCharacteristic Commands { get; }

    public System.Collections.Concurrent.ConcurrentQueue<byte[]> CanFrames { get; } = new();

    /// <summary>A status frame: CAN bus reachable, no overflow, the given RSSI, 15 ms interval.</summary>
    public void SendStatus(sbyte rssi) => Commands.Notify(new byte[] { 0x43, 0, 0, (byte)rssi, 12, 0, 105, 110, 0, 0x0D });

    public Guid Id { get; } = Guid.NewGuid();
    public string Name { get; }
    public int Rssi => -50;
    public object NativeDevice => this;
    /// <summary>The radio reports the link state, not the peripheral.</summary>
    public DeviceState State => DeviceState.Disconnected;
    public IList<AdvertisementRecord> AdvertisementRecords { get; } =
        new List<AdvertisementRecord> { new(AdType.ManufacturerSpecificData, new byte[] { 0x44, 0x01, 0x02, 0xFF }) };

    public Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default) => Task.FromResult<IReadOnlyList<IService>>(services);
    public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default) => Task.FromResult(services.First(s => s.Id == id));
    public Task<bool> UpdateRssiAsync() => Task.FromResult(true);
    public Task<int> RequestMtuAsync(int requestValue) => Task.FromResult(requestValue);
    public bool UpdateConnectionInterval(ConnectionInterval interval) => true;
    public void Dispose() { }
}
