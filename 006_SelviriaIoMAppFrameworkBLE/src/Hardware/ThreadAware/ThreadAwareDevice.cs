/*
 * Wraps a Plugin.BLE device so that the services it returns are ThreadAwareService instances
 * sharing its scheduler pair; those in turn wrap characteristics and descriptors. Properties,
 * disposal, RSSI updates, MTU requests and connection-interval changes go directly to the inner
 * device without using the scheduler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.BLE.Hardware.ThreadAware
{
    using Selviria.IoM.AppFramework.Core.Threading;

    using Plugin.BLE.Abstractions;
    using Plugin.BLE.Abstractions.Contracts;

    internal sealed class ThreadAwareDevice : IDevice
    {
        private readonly IMainAndPoolSchedulerPair schedulerPair;

        public ThreadAwareDevice(IMainAndPoolSchedulerPair schedulerPair, IDevice device)
        {
            this.schedulerPair = schedulerPair;
            // The inner device is exposed publicly, so callers can reach the unwrapped object.
            // Calls made on it bypass the wrapper layer and its scheduling.
            Device = device;
        }

        public IDevice Device { get; }

        /// <summary>
        /// Disposing the wrapper disposes the inner device it was given.
        /// </summary>
        public void Dispose()
        {
            Device.Dispose();
        }

        public Guid Id => Device.Id;
        public string Name => Device.Name;
        public int Rssi => Device.Rssi;
        public object NativeDevice => Device.NativeDevice;
        public DeviceState State => Device.State;
        public IList<AdvertisementRecord> AdvertisementRecords => Device.AdvertisementRecords;

        public async Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default)
        {
            var services = await Device.GetServicesAsync(cancellationToken).ConfigureAwait(false);

            // Every call builds fresh wrappers, so two calls return different ThreadAwareService
            // objects for the same inner service, each with this wrapper as its Device.
            return services.Select(service => new ThreadAwareService(schedulerPair, this, service))
                .ToArray();
        }

        public async Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default)
        {
            var service = await Device.GetServiceAsync(id, cancellationToken).ConfigureAwait(false);

            // ThreadAwareService throws ArgumentNullException when service is null, so a lookup
            // that finds no service returns null without wrapping.
            return service == null ? null : new ThreadAwareService(schedulerPair, this, service);
        }

        /// <summary>
        /// Unlike characteristic reads and writes, this is not routed through StartOnMain. The
        /// inner method is called directly on the calling thread.
        /// </summary>
        public Task<bool> UpdateRssiAsync()
        {
            return Device.UpdateRssiAsync();
        }

        public Task<int> RequestMtuAsync(int requestValue)
        {
            return Device.RequestMtuAsync(requestValue);
        }

        /// <summary>
        /// Returns the inner device's own result unchanged; this wrapper adds no checks on the
        /// interval.
        /// </summary>
        public bool UpdateConnectionInterval(ConnectionInterval interval)
        {
            return Device.UpdateConnectionInterval(interval);
        }
    }
}
