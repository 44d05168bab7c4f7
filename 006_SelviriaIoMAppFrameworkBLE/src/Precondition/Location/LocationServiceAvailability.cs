/*
 * Two-valued status of the platform location service: disabled or enabled.
 */
namespace Selviria.IoM.AppFramework.BLE.Precondition.Location;

public enum LocationServiceAvailability
{
    DISABLED,
    ENABLED
}
