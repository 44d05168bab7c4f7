/*
 * Adds a helper that resolves a GATT characteristic on a device by looking up its service first,
 * then the characteristic within it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Driver;

internal static class DeviceExtensions
{
    public static async Task<ICharacteristic> GetServiceCharacteristic(this IDevice device,
                                                                       Guid serviceId,
                                                                       Guid characteristicId,
                                                                       CancellationToken cancellationToken = default)
    {
        IService service = await device.GetServiceAsync(serviceId, cancellationToken).ConfigureAwait(false);
        // The cancellation token is passed only to the service lookup; the characteristic lookup
        // takes none.
        return await service.GetCharacteristicAsync(characteristicId).ConfigureAwait(false);
    }
}
