/*
 * Base of every connection state; only this assembly can call Activate, which returns a connection
 * state.
 */
namespace Selviria.IoM.AppFramework.BLE.Connection;

public interface IConnectionState
{
    internal Task< IConnectionState > Activate( CancellationToken cancellationToken = default );
}
