namespace Selviria.IoM.AppFramework.BLE.Precondition.Location;

/// <summary>
/// For platforms whose bluetooth scan does not depend on the location service: the service never
/// stands in the way, so its status is always enabled.
/// </summary>
internal sealed class LocationServicesNotRequired : ILocationServicesAvailabilityService
{
    public event EventHandler? StatusChanged;

    public LocationServiceAvailability Status => LocationServiceAvailability.ENABLED;
}
