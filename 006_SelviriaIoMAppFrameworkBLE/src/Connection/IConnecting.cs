/*
 * State while a connection is being made: callers either await the resulting connected state or
 * abort it, with the transition defaulting to BY_USER.
 */
namespace Selviria.IoM.AppFramework.BLE.Connection;

public interface IConnecting : IConnectionState
{
    public Task<IConnected> WaitForConnected( CancellationToken cancellationToken = default );
    public Task<IConnectionState> Abort( ConnectTransitionOptions transitionOptions = ConnectTransitionOptions.BY_USER );
}
