// Stands in for the spreader's CAN2BT Bluetooth gateway (a device): a peripheral that advertises as the gateway does,
// answers each of its commands with OK, reports its status every second and carries CAN frames both ways between the
// link and the machine behind it, a J1939 node at 0xA0 that plays the machine's side of the product database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Selviria.IoM.AppFramework.BLE.CAN;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Selviria.IoM.AppFramework.CAN.Setup;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.ProductDatabase.Configuration;
using Selviria.IoM.ProductDatabase.Protocol;
using Selviria.IoM.ProductDatabase.Setup;
using Zenvabex.API.J1939;
using static Selviria.IoM.AppFramework.BLE.Hardware.Spec.DataTransfer;

namespace Plugin.BLE.Spreader
{
    public sealed class SimulatedSpreader : IDevice
    {
        /// <summary>The machine's J1939 address, and the app's, which the machine answers.</summary>
        public const byte ADDRESS = 0xA0, APP_ADDRESS = 0xDA;

        private readonly IService[] services;
        private readonly Timer status;

        private SimulatedSpreader()
        {
            var commands = new SimulatedCharacteristic(DeviceSpecification.COMMAND_SERVICE.ReceiveCharacteristicId.ToString());
            commands.Written = _ => commands.Notify(Encoding.ASCII.GetBytes("P_OK\r\n"));
            var canReceive = new SimulatedCharacteristic(DeviceSpecification.CAN_SERVICE.ReceiveCharacteristicId.ToString());
            var canTransmit = new SimulatedCharacteristic(DeviceSpecification.CAN_SERVICE.TransmitCharacteristicId.ToString());
            services = new IService[]
            {
                new SimulatedService(DeviceSpecification.COMMAND_SERVICE.ServiceId.ToString(), this, commands),
                new SimulatedService(DeviceSpecification.CAN_SERVICE.ServiceId.ToString(), this, canReceive, canTransmit)
            };
            // Status: CAN bus reachable, no overflow, the link's RSSI, 15 ms interval, no latency, firmware 1.05 and 1.10.
            status = new Timer(_ => commands.Notify(new byte[] { BleStatusFrame.STARTMARK, 0, 0, (byte)Rssi, 12, 0, 105, 110, 0, CommonFrame.STOPMARK }), null, 1000, 1000);

            var machine = new Machine();
            var setup = Framework.Setup(new Platform(), NullLoggerFactory.Instance)
                .WithDependencyContainer(new UnityDependencyContainer(), Framework.Options.UseExternalContainer);
            setup.WithCAN<GatewayCanDriver>();
            setup.WithJ1939(new J1939Name(new byte[] { 0x02, 0x00, 0x80, 0x2B, 0x00, 0x00, 0x00, 0xA0 }), ADDRESS);
            setup.WithProductDatabase(machine, machine);
            setup.Apply();
            setup.Configuration.GetSection<IProductDatabaseConfigurationSection>().RemoteAddress = APP_ADDRESS;

            var driver = (GatewayCanDriver)setup.Resolve<Zenvabex.Can.ICanDriver>();
            var serializer = new CanMessageBleFrameSerializer();
            driver.Sent = message => canReceive.Notify(serializer.Serialize(message).Data.ToArray());
            canTransmit.Written = frame => driver.Receive(serializer.Serialize(new BleFrame(frame)));
            setup.Resolve<Selviria.IoM.AppFramework.CAN.IJ1939>().Subscribe();
            setup.Resolve<IStatusSenderService>().Start();
        }

        /// <summary>Puts a spreader in range of the radio (this machine's, by default) and starts its machine.</summary>
        public static SimulatedSpreader Register(Adapter adapter = null)
        {
            var spreader = new SimulatedSpreader();
            (adapter ?? CrossBluetoothLE.Current.Adapter).AddPeripheral(spreader);
            return spreader;
        }

        /// <summary>The same on every start, so the app finds the spreader it connected to before.</summary>
        public Guid Id { get; } = new Guid("5e1f1a00-c2b7-4a50-9000-0000000000a0");
        public string Name => "SELVIRIA_SPREADER";
        public int Rssi { get; set; } = -60;
        public object NativeDevice => this;
        /// <summary>The radio reports the link state, not the peripheral.</summary>
        public DeviceState State => DeviceState.Disconnected;
        public IList<AdvertisementRecord> AdvertisementRecords { get; } = new List<AdvertisementRecord>
        {
            // Company 0x0144 and device 0xFF02, little-endian.
            new(AdType.ManufacturerSpecificData, new byte[] { 0x44, 0x01, 0x02, 0xFF })
        };

        public Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default) => Task.FromResult<IReadOnlyList<IService>>(services);
        /// <summary>
        /// An unknown id throws here, as First does; Plugin.BLE gives null for a service the device
        /// does not have.
        /// </summary>
        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default) => Task.FromResult(services.First(s => s.Id == id));
        public Task<bool> UpdateRssiAsync() => Task.FromResult(true);
        /// <summary>
        /// The requested MTU is granted in full; Plugin.BLE returns the MTU actually negotiated,
        /// which can be lower.
        /// </summary>
        public Task<int> RequestMtuAsync(int requestValue) => Task.FromResult(requestValue);
        public bool UpdateConnectionInterval(ConnectionInterval interval) => true;
        public void Dispose() => status.Dispose();

        private sealed class Platform : Selviria.IoM.AppFramework.Core.Threading.MainAndPoolSchedulerPair, IPlatform
        {
            public Platform() : base(TaskScheduler.Default) { }

            public Selviria.IoM.AppFramework.Core.Hooking.IHookRegistry Hooks { get; } = new Selviria.IoM.AppFramework.Core.Hooking.HookRegistry();
        }
    }

    public sealed class SimulatedService : IService
    {
        private readonly ICharacteristic[] characteristics;

        public SimulatedService(string id, IDevice device, params SimulatedCharacteristic[] characteristics)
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

    /// <summary>A characteristic the central writes to and is notified by; notifications go out one at a time.</summary>
    public sealed class SimulatedCharacteristic : ICharacteristic
    {
        public SimulatedCharacteristic(string id) => Id = Guid.Parse(id);

        public Action<byte[]> Written { get; set; }

        public void Notify(byte[] value)
        {
            lock (this)
            {
                Value = value;
                ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
            }
        }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;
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
        public IService Service { get; set; }
        public Task<byte[]> ReadAsync(CancellationToken cancellationToken = default) => Task.FromResult(Value);

        public Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            Written?.Invoke(data);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Notifications flow whether or not this was called; in Plugin.BLE, ValueUpdated fires
        /// only after updates are started.
        /// </summary>
        public Task StartUpdatesAsync() => Task.CompletedTask;
        public Task StopUpdatesAsync() => Task.CompletedTask;
        public Task<IReadOnlyList<IDescriptor>> GetDescriptorsAsync(CancellationToken cancellationToken = default) => Task.FromResult<IReadOnlyList<IDescriptor>>(Array.Empty<IDescriptor>());
        public Task<IDescriptor> GetDescriptorAsync(Guid id, CancellationToken cancellationToken = default) => throw new KeyNotFoundException();
    }
}
