/*
 * Ties the J1939 stack to BLE connection state. When a connection reports connected, the J1939
 * instance is subscribed. When a connection reports disconnected, every J1939 client connection is
 * deleted. The ConnectionObservable built in the constructor is given this object as its observer
 * over the repository, and it is disposed along with this object.
 */
using Zenvabex.API.J1939;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.CAN;

namespace Selviria.IoM.AppFramework.BLE;

internal sealed class BleConnectionJ1939Subscriber : ConnectionObserver
{
    private readonly ConnectionObservable connectionObservable;
    private readonly IJ1939 j1939;
    private readonly IJ1939Client j1939Client;

    public BleConnectionJ1939Subscriber(IConnectionReferenceRepository connections, IJ1939 j1939, IJ1939Client j1939Client)
    {
        connectionObservable = new ConnectionObservable(connections, this);
        this.j1939 = j1939;
        this.j1939Client = j1939Client;
    }

    public override void OnConnected(IConnectionReference reference, IConnected connected)
    {
        base.OnConnected(reference, connected);
        j1939.Subscribe();
    }

    public override void OnDisconnected(IConnectionReference reference, IDisconnected disconnected)
    {
        base.OnDisconnected(reference, disconnected);
        // The reference is not checked, so any disconnect clears all J1939 client connections,
        // after the base handler has run.
        j1939Client.DeleteAllConnections();
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        connectionObservable.Dispose();
    }
}
