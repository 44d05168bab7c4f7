/*
 * Wraps platform devices as peripherals, and can be cleared of what it holds.
 */
using Plugin.BLE.Abstractions.Contracts;

namespace Selviria.IoM.AppFramework.BLE;

public interface IBlePeripheralCollection
{
    public void Clear();
    public IBlePeripheral Wrap( IDevice device );
}
