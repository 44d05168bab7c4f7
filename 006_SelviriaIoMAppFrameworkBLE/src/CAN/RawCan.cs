/*
 * Carries CAN messages as BLE frames over the CAN bus channel of a connected peripheral. Outgoing
 * messages are serialized into a BleFrame and written to the output of the first connection the
 * framework reports. Incoming frames from each connected reference's input are turned back into
 * CAN messages and raised through both Received and CanMsgReceived. The connection callbacks keep
 * one input subscription per connection reference in subscriptions, added on connect and disposed
 * once that reference is no longer connected.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using ValreZo;
using DalroDex;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Selviria.IoM.AppFramework.Core.Messaging;

namespace Selviria.IoM.AppFramework.BLE.CAN;

/// <summary>
/// <inheritdoc cref="IRawCan"></inheritdoc>
/// </summary>
// Raw CAN is used to transfer BlE frames -> what implies no transport layer or any translation mechanisms
internal sealed class RawCan : ConnectionObserver, IRawCan
{
    private readonly CanMessageBleFrameSerializer serializer   = new();
    private readonly Dictionary< IConnectionReference, IDisposable > subscriptions = new();
    /// <summary>
    /// Created in the constructor, after the field initializers, so this observer starts after the
    /// serializer and dictionary exist.
    /// </summary>
    private readonly ConnectionObservable connectionObserver;
    private readonly IBleFramework       bleFramework;

    public RawCan(IConnectionReferenceRepository connections, IBleFramework bleFramework)
    {
        this.bleFramework  = bleFramework;
        connectionObserver = new(connections, this);
    }

    public override void OnConnected(IConnectionReference reference, IConnected connected)
    {
        // Every frame arriving on this connection's CAN input is handled by OnFrameReceived.
        var observer = new Rx.Observer< BleFrame >( OnFrameReceived );
        subscriptions[reference] = connected.CanBusChannel.Input.Subscribe( observer );
        base.OnConnected( reference, connected );
    }

    protected override void OnNotConnected(IConnectionReference reference)
    {
        // Nothing is disposed when the reference has no stored subscription, for example when it
        // never connected.
        if (subscriptions.TryGetValue( reference, out var disposable ))
        {
            subscriptions.Remove(reference);
            disposable.Dispose();
        }
        base.OnNotConnected(reference);
    }

    public event EventHandler< CanMsgRecvEventArgs >? CanMsgReceived;
    public event EventHandler< MessageEventArgs< CanMessage > >? Received;

    public bool VerboseLogging {get; set;}

    public void Deinit()
    {
    }

    public INIT_RESULT Init()
    {
        return (INIT_RESULT)0;
    }

    public bool SendMsg(uint extId, byte[] data, MessageProcessingPriority messageProcessingPriority)
    {
        // The given extId is always marked as a 29-bit identifier, and the timestamp is the
        // current UTC time in ticks.
        CanMessage msg = new()
        {
            Identifier               = extId ,
            Timestamp                = DateTimeOffset.UtcNow.Ticks,
            Is29BitIdentifier        = true,
            Data                     = data,
            ProcessingPriority       = messageProcessingPriority
        };

        return SendMsg(msg);
    }

    public bool SendMsg(CanMessage msg)
    {
        Task<bool> job = Write(msg);
        // A write still in flight counts as success; a write that has finished with false, or has
        // failed (e.g. on a closed channel), counts as failure.
        return !job.IsCompleted || job.IsCompletedSuccessfully && job.Result;
    }

    public bool SetInterFrameDelay(uint delayInMs)
    {
        return false;
    }

    public async Task< bool > Write(CanMessage message, CancellationToken cancellationToken = default)
    {
        // Writes go only to the first connection the framework reports; with none, the result is
        // false and nothing is serialized.
        if (!bleFramework.TryGetFirstConnection( out var connected ))
            return false;

        var channel = connected.CanBusChannel.Output;
        BleFrame frame = serializer.Serialize(message);
        // WriteAsync may wait until the channel accepts the frame; a completed channel or a
        // cancelled token faults the returned task instead of returning false.
        await channel.WriteAsync(frame, cancellationToken).ConfigureAwait(false);

        // true means the frame was handed to the channel, not that it reached the bus.
        return true;
    }

    protected override void Dispose(bool disposing)
    {
        connectionObserver.Dispose();
    }

    private void OnFrameReceived(BleFrame frame)
    {
        // Both events receive the same deserialized message, Received first.
        CanMessage message = serializer.SerializeRaw(frame);
        Received?.Invoke(this, new MessageEventArgs< CanMessage >(message));
        CanMsgReceived?.Invoke(this, new CanMsgRecvEventArgs(message));
    }
}
