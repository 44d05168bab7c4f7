/*
 * Wraps a Plugin.BLE descriptor so that ReadAsync and WriteAsync are started through StartOnMain
 * of the scheduler pair. Unwrap flattens the nested task so callers await the real operation. Id,
 * Name and Value read the inner descriptor directly, on the caller's thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.BLE.Hardware.ThreadAware
{
    using Selviria.IoM.AppFramework.Core.Threading;

    using Plugin.BLE.Abstractions;
    using Plugin.BLE.Abstractions.Contracts;

    internal sealed class ThreadAwareDescriptor : IDescriptor
    {
        public ThreadAwareDescriptor(IMainAndPoolSchedulerPair schedulerPair, ICharacteristic characteristic, IDescriptor descriptor)
        {
            // Characteristic is whatever the caller supplies. ThreadAwareCharacteristic passes
            // itself, so moving up from a descriptor stays within the wrapper layer.
            Characteristic = characteristic;
            this.schedulerPair = schedulerPair;
            this.descriptor = descriptor;
        }

        public Guid Id => descriptor.Id;

        public string Name => descriptor.Name;

        public byte[] Value => descriptor.Value;

        public ICharacteristic Characteristic { get; }

        /// <summary>
        /// The token goes both to StartOnMain and to the inner ReadAsync, and WriteAsync below
        /// follows the same pattern.
        /// </summary>
        public Task<byte[]> ReadAsync(CancellationToken cancellationToken = default) =>
            schedulerPair.StartOnMain(() => descriptor.ReadAsync(cancellationToken), cancellationToken)
                .Unwrap();

        public Task WriteAsync(byte[] data, CancellationToken cancellationToken = default) =>
            schedulerPair.StartOnMain(() => descriptor.WriteAsync(data, cancellationToken), cancellationToken)
                .Unwrap();

        private readonly IMainAndPoolSchedulerPair schedulerPair;
        private readonly IDescriptor descriptor;
    }
}
