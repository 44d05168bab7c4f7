/*
 * Client participant state: readiness for transmission and active product ids.
 */
using Selviria.IoM.ProductDatabase.Protocol;

namespace Selviria.IoM.ProductDatabase.Participants {
	public interface IClientInfo : IParticipantInfo {
		ClientStatus Status { get; }
		ActiveProductIds ActiveProductIds { get; }
	}
}
