/*
 * Names the platform services that an enable request can target.
 */
namespace Selviria.IoM.AppFramework.BLE.Precondition.PlatformSettings;

public enum PlatformServiceName
{
    LOCATION,
    BLUETOOTH,
    PERMISSIONS,
    GENERAL
}
