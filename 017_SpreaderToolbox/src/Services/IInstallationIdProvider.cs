/*
 * Exposes an installation identifier string through a get-only property.
 */
namespace SpreaderToolbox.Services
{
    public interface IInstallationIdProvider
    {
        string InstallationId { get; }
    }
}
