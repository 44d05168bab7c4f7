/*
 * Reports the location service status and raises an event when that status changes.
 */
namespace Selviria.IoM.AppFramework.BLE.Precondition.Location;

internal interface ILocationServicesAvailabilityService
{
    public event EventHandler? StatusChanged;
    public LocationServiceAvailability Status { get; }
}
