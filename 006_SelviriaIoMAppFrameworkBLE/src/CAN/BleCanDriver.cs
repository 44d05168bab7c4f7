/*
 * Carries CAN messages over a BLE connection's CAN bus channel. For each connection that reports
 * connected, it subscribes to the channel input and turns every incoming BleFrame into a
 * CanMessage, which it raises through Received and CanMsgReceived. That subscription is kept per
 * connection reference and disposed when the reference stops being connected. Outgoing messages go
 * through Write, which serializes them onto the first connection the BLE framework returns. Init,
 * DeinitAsync and SetInterFrameDelay do nothing.
 */
using Zenvabex.API.Can;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Selviria.IoM.AppFramework.BLE.Rx;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using Selviria.IoM.AppFramework.Core.Messaging;
using Interval = Zenvabex.API.Can.InterFrameDelayTimeResolution;

namespace Selviria.IoM.AppFramework.BLE.CAN;

public sealed class BleCanDriver : ConnectionObserver, IBleCanDriver
{
    private readonly ConnectionObservable connectionObserver;
    private readonly IBleFramework bleFramework;
    /// <summary>
    /// One input subscription per connection reference, so OnNotConnected can dispose exactly the
    /// one for the reference that dropped.
    /// </summary>
    private readonly Dictionary<IConnectionReference, IDisposable> subscriptions = new();
    /// <summary>
    /// Its Serialize overloads convert both ways: CanMessage to frame for writing, and BleFrame to
    /// CanMessage for reading.
    /// </summary>
    private readonly CanMessageBleFrameSerializer serializer = new();

    public bool IsCanFdSupported { get; } = true;

    public BleCanDriver(IConnectionReferenceRepository connections, IBleFramework bleFramework)
    {
        connectionObserver = new(connections, this);
        this.bleFramework = bleFramework;
    }

    public override void OnConnected(IConnectionReference reference, IConnected connected)
    {
        // Only the next-value handler is given; the error and completion handlers are null.
        var observer = new Observer<BleFrame>(OnFrameReceived, null, null);
        subscriptions[reference] = connected.CanBusChannel.Input.Subscribe(observer);
        base.OnConnected(reference, connected);
    }

    protected override void OnNotConnected(IConnectionReference reference)
    {
        // The entry is removed before disposal, so the map never holds a disposed subscription;
        // references with no entry are ignored.
        if (subscriptions.TryGetValue(reference, out IDisposable subscription))
        {
            subscriptions.Remove(reference);
            subscription.Dispose();
        }

        base.OnNotConnected(reference);
    }

    #region ICanClient

    public event EventHandler<CanMsgRecvEventArgs>? CanMsgReceived;
    public event EventHandler<InitializedEventArgs>? Deinitialized;
    public event EventHandler<InitializedEventArgs>? Initialized;

    public bool IsInitialized => true;

    public Task<bool> SendMsgAsync(CanMessage msg)
    {
        return Write(msg);
    }

    #endregion

    #region IInterFrameDelayProvider

    public bool IsInterFrameDelaySupported => false;

    #endregion

    #region ICanDriver

    public Task DeinitAsync()
    {
        return Task.CompletedTask;
    }

    public void Init()
    {
    }

    public void SendMsg(CanMessage msg)
    {
        // Returns without waiting, so the caller gets neither the bool result nor any failure of
        // Write.
        Write(msg)
            .ContinueWith(task => { })
            .ConfigureAwait(false);
    }

    #endregion

    #region ICanHardware

    public uint MinInterFrameDelayInMicroSec { get; set; }

    public Interval SupportedInterFrameDelayResolution => Interval.MILLISECONDS;

    public void SetInterFrameDelay(uint delayInMicroSec)
    {
    }

    #endregion

    #region IWriter

    public async Task<bool> Write(CanMessage message, CancellationToken cancellationToken = default)
    {
        // With no connection it returns false without throwing. Otherwise it returns true once
        // WriteAsync completes, and exceptions from WriteAsync reach the caller.
        if (!bleFramework.TryGetFirstConnection(out IConnected connection))
        {
            return false;
        }

        await connection.CanBusChannel.Output.WriteAsync(serializer.Serialize(message), cancellationToken)
            .ConfigureAwait(false);
        return true;
    }

    #endregion

    #region IReceiver

    public event EventHandler<MessageEventArgs<CanMessage>>? Received;

    private void OnFrameReceived(BleFrame frame)
    {
        CanMessage message = serializer.Serialize(frame);
        // Both events receive the same CanMessage instance, with Received raised first.
        Received?.Invoke(this, new MessageEventArgs<CanMessage>(message));
        CanMsgReceived?.Invoke(this, new CanMsgRecvEventArgs(message));
    }

    #endregion

    #region IDisposable

    protected override void Dispose(bool disposing)
    {
        connectionObserver.Dispose();
    }

    #endregion
}
