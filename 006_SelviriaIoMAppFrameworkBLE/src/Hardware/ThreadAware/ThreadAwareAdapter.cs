/*
 * Decorates a Plugin.BLE adapter so that scanning, connecting and disconnecting are started
 * through the main scheduler of the scheduler pair, while properties and device lookups are read
 * straight from the wrapped adapter. Devices handed out are wrapped in ThreadAwareDevice, and
 * devices passed in are unwrapped back to the raw plugin device before the wrapped adapter sees
 * them. The wrapped adapter's events are re-raised with this instance as sender and the device
 * wrapped; they run on whatever thread raised them, with no scheduler hop.
 */
using Selviria.IoM.AppFramework.Core.Threading;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.BLE.Hardware.ThreadAware
{
    internal sealed class ThreadAwareAdapter : IAdapter, ICompositeAdapter
    {
        private readonly IMainAndPoolSchedulerPair schedulerPair;
        /// <summary>
        /// The raw plugin adapter; every call ends up here, and its events are subscribed to in the
        /// constructor.
        /// </summary>
        private readonly IAdapter adapter;

        public ThreadAwareAdapter(IMainAndPoolSchedulerPair schedulerPair, IAdapter adapter)
        {
            this.schedulerPair = schedulerPair;
            this.adapter = adapter;

            this.adapter.DeviceAdvertised += OnDeviceAdvertised;
            this.adapter.DeviceDiscovered += OnDeviceDiscovered;
            this.adapter.DeviceConnected += OnDeviceConnected;
            this.adapter.DeviceDisconnected += OnDeviceDisconnected;
            this.adapter.DeviceConnectionLost += OnDeviceConnectionLost;
            this.adapter.ScanTimeoutElapsed += OnScanTimeoutElapsed;
        }

        public event EventHandler<DeviceEventArgs> DeviceAdvertised;
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        public event EventHandler ScanTimeoutElapsed;

        public bool IsScanning => adapter.IsScanning;

        public IAdapter UnderlyingAdapter => adapter;

        public int ScanTimeout
        {
            get => adapter.ScanTimeout;
            set => adapter.ScanTimeout = value;
        }

        public ScanMode ScanMode
        {
            get => adapter.ScanMode;
            set => adapter.ScanMode = value;
        }

        /// <summary>
        /// Each read builds a new array of new ThreadAwareDevice wrappers, so two reads return
        /// different wrapper objects for the same device.
        /// </summary>
        public IReadOnlyList<IDevice> DiscoveredDevices => adapter.DiscoveredDevices.Select(d => Wrap(d)).ToArray();

        public IReadOnlyList<IDevice> ConnectedDevices => adapter.ConnectedDevices.Select(d => Wrap(d)).ToArray();

        /// <summary>
        /// StartOnMain yields a task whose result is the adapter's own task; Unwrap flattens that,
        /// so the returned task completes when the scan call itself completes, not merely when it
        /// was started. The token goes both to the scheduler and to the adapter.
        /// </summary>
        public Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default)
            => schedulerPair.StartOnMain(() =>
                adapter.StartScanningForDevicesAsync(serviceUuids, deviceFilter, allowDuplicatesKey, cancellationToken),
                cancellationToken).Unwrap();

        public Task StopScanningForDevicesAsync()
            => schedulerPair.StartOnMain(
                () => adapter.StopScanningForDevicesAsync()
                ).Unwrap();

        /// <summary>
        /// The device is unwrapped first because the underlying adapter works with its own device
        /// objects, not with the ThreadAwareDevice wrappers handed out here.
        /// </summary>
        public Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
            => schedulerPair.StartOnMain(() =>
                adapter.ConnectToDeviceAsync(Unwrap(device), connectParameters, cancellationToken),
                cancellationToken).Unwrap();

        public Task DisconnectDeviceAsync(IDevice device)
            => schedulerPair.StartOnMain(
                () => adapter.DisconnectDeviceAsync(Unwrap(device))
                ).Unwrap();

        /// <summary>
        /// The connect and the wrapping of its result both run inside the scheduled work; the outer
        /// await uses ConfigureAwait(false) because nothing after it needs that context.
        /// </summary>
        public async Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
            => await schedulerPair
                .StartOnMain(() => ConnectToKnownDeviceInternal(deviceGuid, connectParameters, cancellationToken), cancellationToken)
                .Unwrap()
                .ConfigureAwait(false);

        private async Task<IDevice> ConnectToKnownDeviceInternal(Guid deviceGuid, ConnectParameters connectParameters, CancellationToken cancellationToken)
        {
            // ConfigureAwait(true) resumes on the context captured when the scheduled lambda
            // started, so Wrap runs there as well.
            var result = await adapter.ConnectToKnownDeviceAsync(deviceGuid, connectParameters, cancellationToken).ConfigureAwait(true);
            return Wrap(result);
        }

        /// <summary>
        /// Unlike the scan and connect calls, these lookups run on the caller's thread without
        /// going through StartOnMain.
        /// </summary>
        public IReadOnlyList<IDevice> GetSystemConnectedOrPairedDevices(Guid[] services = null) =>
            adapter.GetSystemConnectedOrPairedDevices(services).Select(d => Wrap(d)).ToArray();

        public IReadOnlyList<IDevice> GetKnownDevicesByIds(Guid[] ids) => 
            adapter.GetKnownDevicesByIds(ids).Select(d => Wrap(d)).ToArray();

        public IDevice Wrap(IDevice device) => new ThreadAwareDevice(schedulerPair, device);

        /// <summary>
        /// Unwrapping recurses, so a device wrapped twice, as in Wrap(Wrap(d)), comes back as d,
        /// and any other IDevice is returned unchanged.
        /// </summary>
        public IDevice Unwrap(IDevice device) => device switch
        {
            ThreadAwareDevice taDevice => Unwrap(taDevice.Device),
            _ => device
        };

        /// <summary>
        /// The event args object is modified in place rather than copied, and that same object is
        /// what subscribers receive.
        /// </summary>
        private T Wrap<T>(T args) where T : DeviceEventArgs
        {
            args.Device = Wrap(args.Device);
            return args;
        }

        private void OnDeviceAdvertised(object sender, DeviceEventArgs args) => DeviceAdvertised?.Invoke(this, Wrap(args));
        private void OnDeviceDiscovered(object sender, DeviceEventArgs args) => DeviceDiscovered?.Invoke(this, Wrap(args));
        private void OnDeviceConnected(object sender, DeviceEventArgs args) => DeviceConnected?.Invoke(this, Wrap(args));
        private void OnDeviceDisconnected(object sender, DeviceEventArgs args) => DeviceDisconnected?.Invoke(this, Wrap(args));
        private void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs args) => DeviceConnectionLost?.Invoke(this, Wrap(args));
        /// <summary>
        /// The scan timeout carries no device, so its args are forwarded unchanged.
        /// </summary>
        private void OnScanTimeoutElapsed(object sender, System.EventArgs args) => ScanTimeoutElapsed?.Invoke(this, args);
    }
}
