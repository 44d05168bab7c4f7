/*
 * Reports whether a participant is currently connected.
 */
namespace Selviria.IoM.ProductDatabase.Participants {
	public interface IConnectivityInfo {
		bool IsConnected { get; }
	}
}
