/*
 * Keeps a Can2BtStatus model updated from status frames received on the command channel of every
 * connection. ConnectionObservable reports connection changes to this object. On connect it
 * subscribes to that connection's Input, and when the connection is no longer connected it
 * disposes that subscription. Frames with start mark 67 and at least 10 data bytes are decoded
 * into the model set by ObserveFor; until a model is set, status frames are ignored.
 */
using System;
using System.Collections.Generic;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Selviria.IoM.AppFramework.BLE.Rx;
using Selviria.IoM.AppFramework.Core;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Driver;

[NeedsMigration("This class does know the concept of multiple simultaneous connections, but doesn't separate the status received for each connection")]
internal sealed class Can2BtStatusObserver : ConnectionObserver, ICan2BtStatusObserver
{
    private const double CONNECTION_INTERVAL_FACTOR = 1.25;
    private const byte STATUS_BOOL_TRUE = 0x01;
    private const double VERSION_CALC_FACTOR = 0.01;

    private readonly ConnectionObservable connectionObserver;
    /// <summary>
    /// Keyed by connection; a reconnect overwrites the previous entry.
    /// </summary>
    private readonly Dictionary<IConnectionReference, IDisposable> subscriptions = new Dictionary<IConnectionReference, IDisposable>();

    private Can2BtStatus? model;

    public Can2BtStatusObserver(IConnectionReferenceRepository connections)
    {
        connectionObserver = new ConnectionObservable(connections, this);
    }

    public void ObserveFor(Can2BtStatus model)
    {
        this.model = model;
    }

    public override void OnConnected(IConnectionReference reference, IConnected connected)
    {
        subscriptions[reference] = connected.CommandChannel.Input.Subscribe(new Observer<BleFrame>(OnFrameReceived));
        base.OnConnected(reference, connected);
    }

    protected override void OnNotConnected(IConnectionReference reference)
    {
        if (subscriptions.TryGetValue(reference, out IDisposable? subscription)) subscription.Dispose();
        base.OnNotConnected(reference);
    }

    protected override void Dispose(bool disposing)
    {
        connectionObserver.Dispose();
    }

    private void OnFrameReceived(BleFrame frame)
    {
        if (IsStatusFrame(frame)) ProcessIncomingFrame(frame);
    }

    private static bool IsStatusFrame(BleFrame frame)
    {
        return frame.StartMark == 67 && frame.Data.Length >= 10;
    }

    private void ProcessIncomingFrame(BleFrame msg)
    {
        if (model == null) return;
        // Example payload 00 01 C4 0C 00 7B 64 gives: CanBusNotReachable false, FiFoBufferOverFlow
        // true, RSSI -60, interval 12 × 1.25 = 15, latency 0, STM version 123 × 0.01 = 1.23, BLE
        // version 1.00.
        ReadOnlySpan<byte> data = msg.Payload.Span;
        // Only exactly 0x01 counts as true; any other byte value is false.
        model.CanBusNotReachable = data[0] == STATUS_BOOL_TRUE;
        model.FiFoBufferOverFlow = data[1] == STATUS_BOOL_TRUE;
        model.AdapterRawRssi = (sbyte)data[2];
        model.ActualConnectionInterval = data[3] * CONNECTION_INTERVAL_FACTOR;
        model.ActualSlaveLatency = data[4];
        model.FirmwareVersionStm = data[5] * VERSION_CALC_FACTOR;
        model.FirmwareVersionBle = data[6] * VERSION_CALC_FACTOR;
        // The frame's timestamp is taken with a zero UTC offset.
        model.LastUpdate = new DateTimeOffset(msg.Timestamp, TimeSpan.Zero);
    }
}
