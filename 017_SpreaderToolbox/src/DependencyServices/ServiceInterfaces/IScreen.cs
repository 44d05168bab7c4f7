/*
 * Exposes a read-only Version string with no setter for callers.
 */
namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IScreen
    {
        string Version { get; }
    }
}
