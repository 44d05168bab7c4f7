namespace Selviria.IoM.AppFramework.BLE.Connection;

/// <summary>
/// Serves the purpose of providing ready to use <see cref="IConnectionState"/> objects for a specific <see cref="IStateDispatcher"/>
/// </summary>
internal interface IStateFactory
{
    /// <summary>
    /// Builds the state that a message leads to, bound to the dispatcher that will drive it.
    /// </summary>
    public IConnectionState Create( Message message, IStateDispatcher stateDispatcher );
    /// <summary>
    /// Entry state for a peripheral that has not connected yet.
    /// </summary>
    public IDisconnected CreateDisconnected( IBlePeripheral peripheral, IStateDispatcher stateDispatcher );
}
