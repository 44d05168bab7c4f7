/*
 * Wraps a Plugin.BLE service so that the characteristics it returns are ThreadAwareCharacteristic
 * instances bound to the same scheduler pair, with this wrapper as their service. The constructor
 * rejects a null value for any of its three arguments with ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.BLE.Hardware.ThreadAware
{
    using Selviria.IoM.AppFramework.Core.Threading;

    using Plugin.BLE.Abstractions;
    using Plugin.BLE.Abstractions.Contracts;

    internal sealed class ThreadAwareService : IService
    {
        private readonly IMainAndPoolSchedulerPair schedulerPair;
        private readonly IService service;

        public ThreadAwareService(IMainAndPoolSchedulerPair schedulerPair, IDevice device, IService service)
        {
            // When created by ThreadAwareDevice, Device is that wrapper, which keeps parent links
            // inside the wrapper layer.
            Device = device ?? throw new ArgumentNullException(nameof(device));
            this.schedulerPair = schedulerPair ?? throw new ArgumentNullException(nameof(schedulerPair));
            this.service = service ?? throw new ArgumentNullException(nameof(service));
        }

        public void Dispose()
        {
            service.Dispose();
        }

        public Guid Id => service.Id;
        public string Name => service.Name;

        public bool IsPrimary => service.IsPrimary;

        public IDevice Device { get; }

        public async Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync()
        {
            var characteristics = await service.GetCharacteristicsAsync().ConfigureAwait(false);

            // Each wrapper created here subscribes to its inner characteristic's ValueUpdated
            // event, so repeated calls add one more subscription per characteristic.
            return characteristics
                .Select(characteristic => new ThreadAwareCharacteristic(schedulerPair, this, characteristic))
                .ToArray();
        }

        public async Task<ICharacteristic> GetCharacteristicAsync(Guid id)
        {
            var characteristic = await service.GetCharacteristicAsync(id).ConfigureAwait(false);

            // A null lookup result is returned unchanged. Wrapping it would throw
            // NullReferenceException when ThreadAwareCharacteristic subscribes to the null
            // characteristic's event.
            return characteristic == null ? null : new ThreadAwareCharacteristic(schedulerPair, this, characteristic);
        }
    }
}
