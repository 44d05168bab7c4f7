/*
 * Stores the most recent client and server info and notifies subscribers when either changes.
 * Update calls go through private setters. The setters skip assignment and the event when the new
 * value equals the stored one, so repeated identical updates are silent. Handlers run
 * synchronously on the thread that called Update, after the field is already set.
 */
using System;

namespace Selviria.IoM.ProductDatabase.Participants {
	internal sealed class ParticipantInfoService : IParticipantInfoService {
		private IClientInfo? clientInfo;
		private IServerInfo? serverInfo;

		public event EventHandler<ParticipantInfoChangedEventArgs<IClientInfo>>? ClientInfoChanged;
		public event EventHandler<ParticipantInfoChangedEventArgs<IServerInfo>>? ServerInfoChanged;

		public IClientInfo? ClientInfo {
			get => clientInfo;
			private set {
				// Static Equals uses the info type's equality override if it has one, and
				// otherwise reference identity.
				if (Equals(clientInfo, value)) {
					return;
				}

				clientInfo = value;
				ClientInfoChanged?.Invoke(this, new ParticipantInfoChangedEventArgs<IClientInfo>(clientInfo));
			}
		}

		public IServerInfo? ServerInfo {
			get => serverInfo;
			private set {
				if (Equals(serverInfo, value)) {
					return;
				}

				serverInfo = value;
				ServerInfoChanged?.Invoke(this, new ParticipantInfoChangedEventArgs<IServerInfo>(serverInfo));
			}
		}

		public void Update(IClientInfo info) {
			this.ClientInfo = info;
		}

		public void Update(IServerInfo info) {
			this.ServerInfo = info;
		}

		/// <summary>
		/// Explicit implementations are required because the two provider interfaces declare
		/// ProvideInfo with identical parameters and different return types.
		/// </summary>
		IServerInfo? IInfoProvider<IServerInfo>.ProvideInfo() {
			return this.ServerInfo;
		}

		IClientInfo? IInfoProvider<IClientInfo>.ProvideInfo() {
			return this.ClientInfo;
		}
	}
}
