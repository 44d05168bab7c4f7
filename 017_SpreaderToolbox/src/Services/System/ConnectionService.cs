/*
 * Reports network state from Xamarin.Essentials Connectivity: whether a WiFi profile is active,
 * whether full internet access exists, and whether access is only constrained.
 */
using System;
using System.Linq;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using Xamarin.Essentials;

namespace SpreaderToolbox.Services.System
{
	public class ConnectionService : IConnectionService
	{
		public bool CheckWlanState()
		{
			return Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi);
		}

		public bool CheckConnectionState()
		{
			return Connectivity.NetworkAccess == NetworkAccess.Internet;
		}

		/// <summary>
		/// ConstrainedInternet is a separate value from Internet, so this and CheckConnectionState
		/// are never both true.
		/// </summary>
		public bool CheckForBadInternet()
		{
			return Connectivity.NetworkAccess == NetworkAccess.ConstrainedInternet;
		}
	}
}
