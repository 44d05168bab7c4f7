/*
 * Server participant state: kind of server, data availability, last connectivity time.
 */
using System;
using Selviria.IoM.ProductDatabase.Protocol;

namespace Selviria.IoM.ProductDatabase.Participants {
	public interface IServerInfo : IParticipantInfo {
		ServerType Type { get; }
		DataAvailabilityStatus DataStatus { get; }
		DateTimeOffset? LastConnectivityAt { get; }
	}
}
