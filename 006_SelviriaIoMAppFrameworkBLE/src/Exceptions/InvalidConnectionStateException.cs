using Selviria.IoM.AppFramework.BLE.Connection;

namespace Selviria.IoM.AppFramework.BLE.Exceptions;

/// <summary>
/// A state transition ended in a state other than the one the transition has to reach.
/// </summary>
public class InvalidConnectionStateException : Exception
{
    public InvalidConnectionStateException(IConnectionState state)
        : base($"The connection ended in the unexpected state {state.GetType().Name}")
    {
        State = state;
    }

    public IConnectionState State { get; }
}
