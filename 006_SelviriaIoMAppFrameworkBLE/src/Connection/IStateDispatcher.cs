namespace Selviria.IoM.AppFramework.BLE.Connection;

/// <summary>
/// Serves as the default mechanism for relaying messages to the underlying state and returning corresponding response.
/// </summary>
internal interface IStateDispatcher
{
    /// <summary>
    /// Each message sent to the dispatcher yields the next connection state.
    /// </summary>
    public Task< IConnectionState > Dispatch( Message message, CancellationToken cancellationToken = default );
}
