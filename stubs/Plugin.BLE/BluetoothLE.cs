// Stands in for Plugin.BLE's platform radio: the Bluetooth LE radio of this machine. Its scan reports the
// peripherals registered on this machine with Adapter.AddPeripheral (none by default); connecting, disconnecting
// and link loss are kept by the adapter and reported through the usual adapter events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static BluetoothLE Current { get; } = new BluetoothLE();
    }

    public class BluetoothLE : IBluetoothLE
    {
        private BluetoothState state;

        public BluetoothLE(BluetoothState state = BluetoothState.On)
        {
            this.state = state;
        }

        public event EventHandler<BluetoothStateChangedArgs> StateChanged;

        /// <summary>Setting the state raises StateChanged; leaving On drops every open link.</summary>
        public BluetoothState State
        {
            get => state;
            set
            {
                if (state == value)
                {
                    return;
                }

                BluetoothState old = state;
                state = value;
                if (value != BluetoothState.On)
                {
                    Adapter.LoseAllConnections();
                }
                StateChanged?.Invoke(this, new BluetoothStateChangedArgs(old, value));
            }
        }

        public bool IsAvailable => State != BluetoothState.Unavailable;

        public bool IsOn => State == BluetoothState.On;

        public Adapter Adapter { get; } = new Adapter();

        IAdapter IBluetoothLE.Adapter => Adapter;
    }

    public class Adapter : IAdapter
    {
        private readonly object gate = new object();
        private readonly Dictionary<Guid, RadioDevice> peripherals = new Dictionary<Guid, RadioDevice>();
        private readonly HashSet<Guid> connected = new HashSet<Guid>();
        private readonly List<IDevice> discovered = new List<IDevice>();
        private CancellationTokenSource scan;

        public event EventHandler<DeviceEventArgs> DeviceAdvertised;
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        public event EventHandler ScanTimeoutElapsed;

        public bool IsScanning => scan != null;

        public int ScanTimeout { get; set; } = 10000;

        public ScanMode ScanMode { get; set; } = ScanMode.LowPower;

        public IReadOnlyList<IDevice> DiscoveredDevices { get { lock (gate) return discovered.ToArray(); } }

        public IReadOnlyList<IDevice> ConnectedDevices { get { lock (gate) return connected.Select(id => (IDevice)peripherals[id]).ToArray(); } }

        /// <summary>Puts a peripheral in range of this radio; returns the device the radio reports for it.</summary>
        public IDevice AddPeripheral(IDevice peripheral)
        {
            var device = new RadioDevice(this, peripheral);
            lock (gate) peripherals[peripheral.Id] = device;
            return device;
        }

        /// <summary>Takes a peripheral out of range; an open link to it is lost.</summary>
        public void RemovePeripheral(Guid id)
        {
            RadioDevice device;
            bool wasConnected;
            lock (gate)
            {
                if (!peripherals.Remove(id, out device)) return;
                wasConnected = connected.Remove(id);
            }
            if (wasConnected) RaiseConnectionLost(device);
        }

        /// <summary>The link to the peripheral breaks without a disconnect request.</summary>
        public void LoseConnection(Guid id)
        {
            RadioDevice device;
            lock (gate)
            {
                if (!connected.Remove(id)) return;
                device = peripherals[id];
            }
            RaiseConnectionLost(device);
        }

        private void RaiseConnectionLost(RadioDevice device)
        {
            Trace.Message("Connection lost to {0}", device.Name);
            DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs { Device = device, ErrorMessage = "Connection lost" });
        }

        internal void LoseAllConnections()
        {
            Guid[] ids;
            lock (gate) ids = connected.ToArray();
            foreach (Guid id in ids) LoseConnection(id);
        }

        internal bool IsConnected(Guid id)
        {
            lock (gate) return connected.Contains(id);
        }

        /// <summary>
        /// allowDuplicatesKey is ignored here; Plugin.BLE passes it to the iOS scanner.
        /// </summary>
        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default)
        {
            var cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            RadioDevice[] inRange;
            lock (gate)
            {
                // A second scan cancels the running one and starts over, whereas Plugin.BLE
                // returns at once while a scan is already running.
                scan?.Cancel();
                scan = cancellation;
                discovered.Clear();
                inRange = peripherals.Values.ToArray();
            }
            Trace.Message("Scanning for {0} ms", ScanTimeout);

            try
            {
                foreach (RadioDevice device in inRange)
                {
                    if (serviceUuids != null && serviceUuids.Length > 0)
                    {
                        IReadOnlyList<IService> services = await device.GetServicesAsync(cancellation.Token).ConfigureAwait(false);
                        if (!services.Any(s => serviceUuids.Contains(s.Id))) continue;
                    }
                    if (deviceFilter != null && !deviceFilter(device)) continue;

                    DeviceAdvertised?.Invoke(this, new DeviceEventArgs { Device = device });
                    lock (gate) discovered.Add(device);
                    DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
                }

                await Task.Delay(ScanTimeout, cancellation.Token).ConfigureAwait(false);
                ScanTimeoutElapsed?.Invoke(this, System.EventArgs.Empty);
            }
            catch (OperationCanceledException)
            {
                // Stopping or cancelling ends the scan without an error.
            }
            finally
            {
                lock (gate)
                {
                    if (scan == cancellation) scan = null;
                }
                cancellation.Dispose();
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            lock (gate) scan?.Cancel();
            return Task.CompletedTask;
        }

        /// <summary>
        /// A null device throws NullReferenceException here rather than Plugin.BLE's
        /// ArgumentNullException, and connectParameters is ignored.
        /// </summary>
        public Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            RadioDevice radioDevice;
            lock (gate)
            {
                if (!peripherals.TryGetValue(device.Id, out radioDevice))
                {
                    throw new DeviceConnectionException(device.Id, device.Name, $"Peripheral {device.Id} is not in range");
                }
                if (!connected.Add(device.Id)) return Task.CompletedTask;
            }
            Trace.Message("Connected to {0}", radioDevice.Name);
            DeviceConnected?.Invoke(this, new DeviceEventArgs { Device = radioDevice });
            return Task.CompletedTask;
        }

        public async Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            RadioDevice device;
            lock (gate) peripherals.TryGetValue(deviceGuid, out device);
            if (device == null)
            {
                throw new DeviceConnectionException(deviceGuid, string.Empty, $"Peripheral {deviceGuid} is not in range");
            }
            await ConnectToDeviceAsync(device, connectParameters, cancellationToken).ConfigureAwait(false);
            return device;
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            RadioDevice radioDevice;
            lock (gate)
            {
                if (device == null || !connected.Remove(device.Id)) return Task.CompletedTask;
                radioDevice = peripherals[device.Id];
            }
            Trace.Message("Disconnected from {0}", radioDevice.Name);
            DeviceDisconnected?.Invoke(this, new DeviceEventArgs { Device = radioDevice });
            return Task.CompletedTask;
        }

        public IReadOnlyList<IDevice> GetSystemConnectedOrPairedDevices(Guid[] services = null) => ConnectedDevices;

        public IReadOnlyList<IDevice> GetKnownDevicesByIds(Guid[] ids)
        {
            lock (gate) return peripherals.Values.Where(d => ids.Contains(d.Id)).ToArray();
        }
    }

    /// <summary>
    /// A registered peripheral as this radio reports it: its link state is the radio's, everything else is the
    /// peripheral's own.
    /// </summary>
    internal sealed class RadioDevice : IDevice
    {
        private readonly Adapter adapter;
        private readonly IDevice peripheral;

        public RadioDevice(Adapter adapter, IDevice peripheral)
        {
            this.adapter = adapter;
            this.peripheral = peripheral;
        }

        public Guid Id => peripheral.Id;
        public string Name => peripheral.Name;
        public int Rssi => peripheral.Rssi;
        public object NativeDevice => peripheral;
        public DeviceState State => adapter.IsConnected(Id) ? DeviceState.Connected : DeviceState.Disconnected;
        public IList<AdvertisementRecord> AdvertisementRecords => peripheral.AdvertisementRecords;

        public Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default) => peripheral.GetServicesAsync(cancellationToken);
        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default) => peripheral.GetServiceAsync(id, cancellationToken);
        public Task<bool> UpdateRssiAsync() => peripheral.UpdateRssiAsync();
        public Task<int> RequestMtuAsync(int requestValue) => peripheral.RequestMtuAsync(requestValue);
        public bool UpdateConnectionInterval(ConnectionInterval interval) => peripheral.UpdateConnectionInterval(interval);

        /// <summary>The peripheral belongs to whoever registered it, so the radio's handle releases nothing.</summary>
        public void Dispose()
        {
        }
    }
}
