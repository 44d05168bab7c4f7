namespace Selviria.IoM.ProductDatabase.Participants {
	/// <summary>
	/// What a participant of the product database protocol, server or client, reports about itself.
	/// </summary>
	public interface IParticipantInfo {
	}
}
