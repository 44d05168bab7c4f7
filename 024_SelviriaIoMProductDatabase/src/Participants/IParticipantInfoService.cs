/*
 * Holds the latest client and server info. It raises an event whenever either one is replaced with
 * a different value. Readers can also pull the current values through the two provider interfaces.
 */
using System;

namespace Selviria.IoM.ProductDatabase.Participants {
	public interface IParticipantInfoService : IInfoProvider<IServerInfo>, IInfoProvider<IClientInfo> {
		event EventHandler<ParticipantInfoChangedEventArgs<IClientInfo>>? ClientInfoChanged;
		event EventHandler<ParticipantInfoChangedEventArgs<IServerInfo>>? ServerInfoChanged;

		IClientInfo? ClientInfo { get; }
		IServerInfo? ServerInfo { get; }

		void Update(IClientInfo info);
		void Update(IServerInfo info);
	}
}
