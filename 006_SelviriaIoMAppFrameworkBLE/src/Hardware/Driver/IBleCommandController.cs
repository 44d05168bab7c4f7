using Selviria.IoM.AppFramework.BLE.Hardware.Spec;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Driver;

/// <summary>
/// Describes the very basic actions (sending and awaiting access commands
///  and setting configuration properties directly in the BlE hardware) as background tasks
/// which might be relevant for controlling the external BlE radar adapter.
/// </summary>
public interface IBleCommandController : IDisposable
{
    /// <summary>
    /// Completes when the command is sent or the configured commands timeout expires.
    /// </summary>
    public Task Send( BleCommandRequest request, CancellationToken cancellationToken = default );
}
