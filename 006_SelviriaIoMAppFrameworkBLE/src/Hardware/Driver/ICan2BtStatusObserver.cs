using Selviria.IoM.AppFramework.BLE.Hardware.Spec;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Driver;

/// <summary>
/// Used to monitor reading and update of current status received from can2BT hardware and
/// refreshening of <see cref="ICan2BtStatus" /> values accordingly.
/// </summary>
internal interface ICan2BtStatusObserver : IDisposable
{
    /// <summary>
    /// Subscribe channel for reading incoming, and writing outgoing messages
    /// </summary>
    public void ObserveFor( Can2BtStatus model );
}
