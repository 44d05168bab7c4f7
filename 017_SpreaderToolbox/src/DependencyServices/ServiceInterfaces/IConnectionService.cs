/*
 * Declares three synchronous boolean checks of network state: WLAN, connection and poor internet.
 */
namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IConnectionService
    {
        public bool CheckWlanState();

        bool CheckConnectionState();

        bool CheckForBadInternet();
    }
}
