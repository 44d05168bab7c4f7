/*
 * Asks the platform to enable a named service and returns a boolean result asynchronously.
 */
namespace Selviria.IoM.AppFramework.BLE.Precondition.PlatformSettings;

public interface IPlatformSettingsService
{
    public Task< bool > RequestEnableServiceAsync( PlatformServiceName service );
}
