/*
 * Covariant source of the latest participant info, or null.
 */
namespace Selviria.IoM.ProductDatabase.Participants {
	public interface IInfoProvider<out T> where T : IParticipantInfo {
		T? ProvideInfo();
	}
}
