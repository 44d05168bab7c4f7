/*
 * State while disconnecting; callers can await the state reached afterwards, with optional
 * cancellation.
 */
namespace Selviria.IoM.AppFramework.BLE.Connection;

public interface IDisconnecting : IConnectionState
{
    public Task< IConnectionState > WaitForDisconnected( CancellationToken cancellationToken = default );
}
