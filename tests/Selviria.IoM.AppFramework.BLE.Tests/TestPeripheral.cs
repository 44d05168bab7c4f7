using System.Text;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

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
        Commands = new TestCharacteristic("f18d67ae-cadc-11e3-aacb-1a514932ac01");
        Commands.Written = _ => Commands.Notify(Encoding.ASCII.GetBytes("P_OK\r\n"));
        var canReceive = new TestCharacteristic("0AF10FED-6377-4D41-A6E0-A1E6B3799401");
        var canTransmit = new TestCharacteristic("0AF10FED-6377-4D41-A6E0-A1E6B3799402") { Written = frame => { CanFrames.Enqueue(frame); canReceive.Notify(frame); } };
        services = new IService[]
        {
            new TestService("f18d63ae-cadc-11e3-aacb-1a514932ac01", this, Commands),
            new TestService("0AF10FED-6377-4D41-A6E0-A1E6B3799400", this, canReceive, canTransmit)
        };
    }

    public TestCharacteristic Commands { get; }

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

internal sealed class TestService : IService
{
    private readonly ICharacteristic[] characteristics;

    public TestService(string id, IDevice device, params TestCharacteristic[] characteristics)
    {
        Id = Guid.Parse(id);
        Device = device;
        foreach (var characteristic in characteristics) characteristic.Service = this;
        this.characteristics = characteristics;
    }

    public Guid Id { get; }
    public string Name => Id.ToString();
    public bool IsPrimary => true;
    public IDevice Device { get; }
    public Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync() => Task.FromResult<IReadOnlyList<ICharacteristic>>(characteristics);
    public Task<ICharacteristic> GetCharacteristicAsync(Guid id) => Task.FromResult(characteristics.First(c => c.Id == id));
    public void Dispose() { }
}

internal sealed class TestCharacteristic : ICharacteristic
{
    public TestCharacteristic(string id) => Id = Guid.Parse(id);

    public Action<byte[]>? Written { get; set; }

    public void Notify(byte[] value)
    {
        Value = value;
        ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
    }

    public event EventHandler<CharacteristicUpdatedEventArgs>? ValueUpdated;
    public Guid Id { get; }
    public string Uuid => Id.ToString();
    public string Name => Uuid;
    public byte[] Value { get; private set; } = Array.Empty<byte>();
    public string StringValue => Encoding.ASCII.GetString(Value);
    public CharacteristicPropertyType Properties => CharacteristicPropertyType.Write | CharacteristicPropertyType.Notify;
    public CharacteristicWriteType WriteType { get; set; }
    public bool CanRead => false;
    public bool CanWrite => true;
    public bool CanUpdate => true;
    public IService Service { get; set; } = null!;
    public Task<byte[]> ReadAsync(CancellationToken cancellationToken = default) => Task.FromResult(Value);

    public Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
    {
        Written?.Invoke(data);
        return Task.FromResult(true);
    }

    public Task StartUpdatesAsync() => Task.CompletedTask;
    public Task StopUpdatesAsync() => Task.CompletedTask;
    public Task<IReadOnlyList<IDescriptor>> GetDescriptorsAsync(CancellationToken cancellationToken = default) => Task.FromResult<IReadOnlyList<IDescriptor>>(Array.Empty<IDescriptor>());
    public Task<IDescriptor> GetDescriptorAsync(Guid id, CancellationToken cancellationToken = default) => throw new KeyNotFoundException();
}
