/*
 * Disconnected state: Connect starts a transition with the given options, while internal members
 * report whether activation is needed and any stored transition options.
 */
namespace Selviria.IoM.AppFramework.BLE.Connection;

public interface IDisconnected : IConnectionState
{
    public Task< IConnectionState > Connect( ConnectTransitionOptions connectTransitionOptions, CancellationToken cancellationToken = default );
    internal bool NeedsActivation { get; }
    internal ConnectTransitionOptions? TransitionOptions { get; }
}
