/*
 * Wraps a Plugin.BLE characteristic so that reads, writes, and starting or stopping updates are
 * started through StartOnMain of the scheduler pair, while property reads go straight to the inner
 * characteristic. StartOnMain yields a nested task, which Unwrap flattens so callers await the
 * real BLE operation. Descriptors it returns are wrapped in ThreadAwareDescriptor with the same
 * scheduler pair. Value updates from the inner characteristic are re-raised on this object's
 * ValueUpdated event.
 */
using Selviria.IoM.AppFramework.Core.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.BLE.Hardware.ThreadAware
{
    using Plugin.BLE.Abstractions;
    using Plugin.BLE.Abstractions.Contracts;
    using Plugin.BLE.Abstractions.EventArgs;

    internal sealed class ThreadAwareCharacteristic : ICharacteristic
    {
        public ThreadAwareCharacteristic(IMainAndPoolSchedulerPair schedulerPair, IService service, ICharacteristic characteristic)
        {
            Service = service;

            this.schedulerPair = schedulerPair;
            this.characteristic = characteristic;

            // The subscription is made once, at construction, so only updates raised after this
            // wrapper exists reach its ValueUpdated handlers.
            characteristic.ValueUpdated += OnValueUpdated;
        }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public Guid Id => characteristic.Id;
        public string Uuid => characteristic.Uuid;
        public string Name => characteristic.Name;
        public byte[] Value => characteristic.Value;
        public string StringValue => characteristic.StringValue;
        public CharacteristicPropertyType Properties => characteristic.Properties;

        public CharacteristicWriteType WriteType
        {
            get => characteristic.WriteType;
            set => characteristic.WriteType = value;
        }

        public bool CanRead => characteristic.CanRead;
        public bool CanWrite => characteristic.CanWrite;
        public bool CanUpdate => characteristic.CanUpdate;

        public IService Service { get; }

        public async Task<byte[]> ReadAsync(CancellationToken cancellationToken = default)
        {
            // The token goes both to StartOnMain and into the inner ReadAsync.
            // ConfigureAwait(false) lets the continuation after the read run off the main context.
            return await schedulerPair.StartOnMain(() => characteristic.ReadAsync(cancellationToken), cancellationToken).Unwrap().ConfigureAwait(false);
        }

        public async Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            return await schedulerPair.StartOnMain(() => characteristic.WriteAsync(data, cancellationToken), cancellationToken).Unwrap().ConfigureAwait(false);
        }

        public Task StartUpdatesAsync()
        {
            // Takes no token, so starting updates cannot be cancelled through this wrapper.
            return schedulerPair.StartOnMain(() => characteristic.StartUpdatesAsync()).Unwrap();
        }

        public Task StopUpdatesAsync()
        {
            return schedulerPair.StartOnMain(() => characteristic.StopUpdatesAsync()).Unwrap();
        }

        /// <summary>
        /// Unlike GetDescriptorAsync, this await has no ConfigureAwait(false), so wrapping the
        /// descriptors continues on the caller's captured context.
        /// </summary>
        public async Task<IReadOnlyList<IDescriptor>> GetDescriptorsAsync(CancellationToken cancellationToken = default)
        {
            var descriptors = await characteristic
                .GetDescriptorsAsync(cancellationToken);

            return descriptors
                .Select(descriptor => new ThreadAwareDescriptor(schedulerPair, this,descriptor))
                .ToArray();
        }

        public async Task<IDescriptor> GetDescriptorAsync(Guid id, CancellationToken cancellationToken = default)
        {
            var descriptor = await characteristic
                .GetDescriptorAsync(id, cancellationToken)
                .ConfigureAwait(false);

            // Null means no descriptor has that ID, and it is returned as null rather than
            // wrapped.
            return descriptor == null ? null : new ThreadAwareDescriptor(schedulerPair, this, descriptor);
        }

        private void OnValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            // Passes on the sender given by the inner event rather than this wrapper, so handlers
            // receive the inner object as sender.
            ValueUpdated?.Invoke(sender, e);
        }



        private readonly IMainAndPoolSchedulerPair schedulerPair;
        private readonly ICharacteristic characteristic;
    }
}
