/*
 * Exposes a device identifier string through a get-only property.
 */
namespace SpreaderToolbox.Services
{
    public interface IIdentifiableService
    {
        string DeviceId { get; }
    }
}
