// Stands in for Xamarin.Essentials Connectivity: read from this machine's network interfaces.
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None, Local, ConstrainedInternet, Internet }

    public enum ConnectionProfile { Unknown, Cellular, Ethernet, WiFi }

    /// <summary>
    /// Xamarin.Essentials also raises ConnectivityChanged; this stub has no such event.
    /// </summary>
    public static class Connectivity
    {
        static IEnumerable<NetworkInterface> Active => NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);

        /// <summary>Internet when an active interface has a gateway, Local when one is up without.</summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                var active = Active.ToList();
                if (active.Count == 0) return NetworkAccess.None;
                return active.Any(n => n.GetIPProperties().GatewayAddresses.Count > 0) ? NetworkAccess.Internet : NetworkAccess.Local;
            }
        }

        public static IEnumerable<ConnectionProfile> ConnectionProfiles => Active.Select(n => n.NetworkInterfaceType switch
        {
            NetworkInterfaceType.Wireless80211 => ConnectionProfile.WiFi,
            NetworkInterfaceType.Ppp or NetworkInterfaceType.Wwanpp or NetworkInterfaceType.Wwanpp2 => ConnectionProfile.Cellular,
            NetworkInterfaceType.Ethernet or NetworkInterfaceType.GigabitEthernet or NetworkInterfaceType.FastEthernetT => ConnectionProfile.Ethernet,
            _ => ConnectionProfile.Unknown,
        }).Distinct().ToList();
    }
}

namespace Xamarin.Essentials.Interfaces
{
    public interface IConnectivity
    {
    }
}

namespace Xamarin.Essentials.Implementation
{
    public class ConnectivityImplementation : Interfaces.IConnectivity
    {
    }
}
