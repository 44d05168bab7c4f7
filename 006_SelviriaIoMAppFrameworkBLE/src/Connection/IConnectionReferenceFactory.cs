/*
 * Creates connection references, either for one peripheral or as a list restored from storage.
 */
namespace Selviria.IoM.AppFramework.BLE.Connection;

internal interface IConnectionReferenceFactory
{
    public Task< IConnectionReference > Create( IBlePeripheral peripheral );
    public Task< IReadOnlyList< IConnectionReference > > CreateFromStorage();
}
