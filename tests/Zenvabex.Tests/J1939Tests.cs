/*
 * Exercises the J1939 stack on pairs of nodes that reach each other over CAN. It covers address
 * claiming, 100-byte transfers both ways over RTS/CTS, and how transport connections end on
 * deletion, on disposal and on a peer's abort. It also covers reading a clear to send back from
 * its data, and the PGN filter of the configuration. ClaimedAsync gives the transport and
 * configuration tests nodes already claimed at 0x10 and 0x20, and every test disposes the nodes it
 * makes.
 */
using RalroRex.TransportProtocol;
using RalroRex.TransportProtocol.Messages;
using Zenvabex.API.J1939;

namespace Zenvabex.Tests;

public class J1939Tests
{
    private static J1939Name Name(byte id) => new J1939Name(new byte[] { id, 0, 0, 0, 0, 0, 0, 0x80 });

    [Fact]
    public async Task AddressClaimSeesThePeerAndMovesOffATakenAddress()
    {
        using var a = new Node();
        using var b = new Node();
        var netA = a.Get<IJ1939NetworkManager>();
        var netB = b.Get<IJ1939NetworkManager>();

        // Both nodes ask for 0x80. A subscribes first and keeps it, so B must claim another
        // address while still listing A at 0x80 among its bus clients.
        await netA.SubscribeAsync(Name(1), 0x80);
        await netB.SubscribeAsync(Name(2), 0x80);

        Assert.Equal(0x80, netA.ClientInfo.Address);
        Assert.NotEqual(0x80, netB.ClientInfo.Address);
        Assert.Contains(netB.BusClients, c => c.Address == 0x80);
    }

    [Fact]
    public async Task AClaimForOurAddressByALowerPriorityNameIsAnsweredWithOurClaim()
    {
        using var a = new Node();
        using var b = new Node();
        var netA = a.Get<IJ1939NetworkManager>();
        await netA.SubscribeAsync(Name(1), 0x80);
        var reclaimed = new TaskCompletionSource<bool>();
        b.Get<Zenvabex.API.Can.ICanClient>().CanMsgReceived += (s, e) =>
        {
            // With the priority bits masked off, 0xEEFF80 is the J1939 address claimed PGN sent to
            // the global address from 0x80, so this fires only when A repeats its claim carrying
            // name 1.
            if ((e.CanMsg.Identifier & 0xFFFFFF) == 0xEEFF80 && e.CanMsg.Data.SequenceEqual(Name(1).Bytes)) reclaimed.TrySetResult(true);
        };

        // B claims 0x80 for name 2 as a raw frame through its CAN client, not through its network
        // manager, so the only claim answering it can be A's.
        await b.Get<Zenvabex.API.Can.ICanClient>().SendMsgAsync(new Zenvabex.API.Can.CanMessage { Identifier = 0x18EEFF80, Data = Name(2).Bytes });

        Assert.True(await reclaimed.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        Assert.Equal(0x80, netA.ClientInfo.Address);
    }
}

public class TransportProtocolTests
{
    [Fact]
    public async Task HundredBytesGoBothWaysOverRtsCts()
    {
        var (a, b) = await ClaimedAsync();
        using var _ = a;
        using var __ = b;

        // Runs A to B, then B to A. The payload bytes are i * src cut to a byte, e.g. byte 3 is
        // 0x30 from A and 0x60 from B, so each direction carries different data.
        foreach (var (from, to, src, dest) in new[] { (a, b, 0x10, 0x20), (b, a, 0x20, 0x10) })
        {
            var received = new TaskCompletionSource<J1939Message>();
            to.Get<IJ1939Client>().J1939MsgRcv += (s, e) => received.TrySetResult(e.Message);
            var data = Enumerable.Range(0, 100).Select(i => (byte)(i * src)).ToArray();

            // A hundred bytes do not fit one 8-byte frame and go to a single destination, so the
            // send has to open an RTS/CTS connection.
            var result = await from.Get<IJ1939Client>().SendMessageAsync(new J1939Message { Prio = 6, Pgn = 0xEF00, Src = (byte)src, Dest = (byte)dest, Data = data });

            Assert.True(result.IsSent);
            var message = await received.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(data, message.Data);
            Assert.Equal(src, message.Src);
        }
    }

    [Fact]
    public async Task ASendWhoseConnectionIsDeletedEndsWithAnAbort()
    {
        var (a, b) = await ClaimedAsync();
        using var _ = a;
        using var __ = b;
        // B lets only PGN 0xEF00 through, so it never answers the request to send.
        b.Get<Zenvabex.API.IZenvabexConfiguration>().J1939BasicConfiguration.RegisterPgnFilter(0xEF00);
        b.Get<Zenvabex.API.IZenvabexConfiguration>().J1939BasicConfiguration.IsPgnFilterActivated = true;

        var send = a.Get<IJ1939Client>().SendMessageAsync(new J1939Message { Prio = 6, Pgn = 0xEF00, Src = 0x10, Dest = 0x20, Data = new byte[100] });
        // B never answers, so the send can only end through this deletion, with abort reason
        // OTHER.
        a.Get<IJ1939Client>().DeleteAllConnections();

        var result = await send.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(RalroRex.TransportProtocol.ConnectionManagement.ConnectionAbortReason.OTHER, result.AbortReason);
    }

    [Fact]
    public async Task DisposingAnIncomingConnectionWhoseAbortCannotGoOutLeavesTheProcessRunning()
    {
        var (a, b) = await ClaimedAsync();
        using var _ = a;
        using var __ = b;
        // The incoming connection is made straight from B's factory and fed a request to send for
        // 100 bytes of PGN 0xEF00, as if A had started a transfer.
        var connection = b.Get<ITpConnectionFactory>().CreateIncomingConnection(NameA, 255);
        await connection.RequestToSendReceivedAsync(new RequestToSendMessage(0x10, 0x20, 0xEF00, 100, 255).ToJ1939Message());
        var aborts = 0;
        connection.ConnectionAborted += (s, e) => aborts++;
        // B's adapter is gone: its writes fail from now on.
        Peak.Can.Basic.PCANBasic.Uninitialize(ushort.Parse(b.Get<Zenvabex.Can.PeakDriver.IPcanDriverConfiguration>().Channel[2..], System.Globalization.NumberStyles.HexNumber));

        // Disposing the open connection has to send an abort that B's adapter can no longer write.
        // That failure must neither raise ConnectionAborted within the next 1.5 s nor bring down
        // the process.
        connection.Dispose();

        await Task.Delay(1500);
        Assert.Equal(0, aborts);
    }

    [Fact]
    public async Task AnAbortFromThePeerStopsTheTimeoutsOfItsConnections()
    {
        var (a, b) = await ClaimedAsync();
        using var _ = a;
        using var __ = b;
        var incoming = b.Get<ITpConnectionFactory>().CreateIncomingConnection(NameA, 255);
        var outgoing = b.Get<ITpConnectionFactory>().CreateOutgoingConnection(NameA, 255);
        var aborted = 0;
        var abortsFromB = 0;
        incoming.ConnectionAborted += (s, e) => Interlocked.Increment(ref aborted);
        // Counts aborts B puts on the bus: 0xEC1020 is the transport connection management PGN to
        // 0x10 from 0x20 with priority masked off, and the first data byte is the control byte.
        a.Get<Zenvabex.API.Can.ICanClient>().CanMsgReceived += (s, e) =>
        {
            if ((e.CanMsg.Identifier & 0xFFFFFF) == 0xEC1020 && e.CanMsg.Data[0] == (byte)ConnectionManagement.ControlByte.CONNECTION_ABORT) Interlocked.Increment(ref abortsFromB);
        };
        await incoming.RequestToSendReceivedAsync(new RequestToSendMessage(0x10, 0x20, 0xEF00, 100, 255).ToJ1939Message());
        var send = outgoing.RequestToSendAsync(new J1939Message { Prio = 6, Pgn = 0xEF00, Src = 0x20, Dest = 0x10, Data = new byte[100] });

        // The one abort is handed straight to both connections, not sent over the bus, so each
        // should end exactly once through the peer's abort.
        var abort = new ConnectionAbortMessage(0x10, 0x20, 0xEF00, ConnectionManagement.ConnectionAbortReason.OTHER).ToJ1939Message();
        incoming.ConnectionAbortReceived(abort);
        outgoing.ConnectionAbortReceived(abort);

        // Past both timeouts (1250 ms): neither connection ends a second time nor sends an abort of its own.
        await Task.Delay(1500);
        Assert.Equal(1, aborted);
        Assert.Equal(0, abortsFromB);
        Assert.Equal(ConnectionManagement.ConnectionAbortReason.OTHER, (await send).AbortReason);
    }

    [Fact]
    public void AClearToSendReadFromItsDataKeepsTheDestinationOfItsCanId()
    {
        // The reader gets only the addresses a CAN identifier would give; reading the data must
        // keep destination 0x20 and recover PGN 0xEF00 from the bytes.
        var sent = new ClearToSendMessage(0x10, 0x20, 0xEF00, 5, 1).ToJ1939Message();
        var read = new ClearToSendMessage { SourceAddress = sent.Src, DestinationAddress = sent.Dest };

        read.Read(sent.Data);

        Assert.Equal(0x20, read.ToJ1939Message().Dest);
        Assert.Equal(0xEF00, read.MessagePgn);
    }

    private static readonly J1939Name NameA = new(new byte[] { 1, 0, 0, 0, 0, 0, 0, 0x80 });

    /// <summary>Node A at 0x10 and node B at 0x20, each knowing the other.</summary>
    internal static async Task<(Node, Node)> ClaimedAsync()
    {
        var a = new Node();
        var b = new Node();
        await a.Get<IJ1939NetworkManager>().SubscribeAsync(NameA, 0x10);
        await b.Get<IJ1939NetworkManager>().SubscribeAsync(new J1939Name(new byte[] { 2, 0, 0, 0, 0, 0, 0, 0x80 }), 0x20);
        return (a, b);
    }
}

public class ConfigurationTests
{
    [Fact]
    public async Task ThePgnFilterSetThroughTheConfigurationLetsOnlyItsPgnThrough()
    {
        var (a, b) = await TransportProtocolTests.ClaimedAsync();
        using var _ = a;
        using var __ = b;
        var configuration = b.Get<Zenvabex.API.IZenvabexConfiguration>().J1939BasicConfiguration;
        configuration.RegisterPgnFilter(0xEF00);
        configuration.IsPgnFilterActivated = true;
        var received = new TaskCompletionSource<J1939Message>();
        b.Get<IJ1939Client>().J1939MsgRcv += (s, e) => received.TrySetResult(e.Message);

        // 0xFF10 goes first, and the handler keeps only the first message it sees, so if the
        // filter let 0xFF10 through the assertion would get it instead of 0xEF00.
        foreach (var pgn in new ushort[] { 0xFF10, 0xEF00 })
            await a.Get<IJ1939Client>().SendMessageAsync(new J1939Message { Prio = 6, Pgn = pgn, Src = 0x10, Dest = 0x20, Data = new byte[8] });

        Assert.Equal(0xEF00, (await received.Task.WaitAsync(TimeSpan.FromSeconds(5))).Pgn);
    }
}
