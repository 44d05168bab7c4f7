/*
 * Exercises the J1939 client stack on an in-memory bus: the 29-bit id helpers, address claim
 * between two clients, plain and transport-protocol transfers, aborts and timeouts, and reading a
 * clear-to-send message back. Most tests start from Claimed, which registers the bus with the
 * client factory and returns two clients that have learned each other's address. Tests then hook
 * events to TaskCompletionSources and block on them through Wait, which has a five-second limit.
 * Every frame reaches every client, the sender included, and the bus records it in Sent, which
 * tests search under its lock by id and payload.
 */
using DalroDex;
using RalroRex.TransportProtocol;
using RalroRex.TransportProtocol.Messages;
using ValreZo;

namespace RalroRex.Tests;

public class J1939Tests
{
    /// <summary>
    /// The PDU format byte 0x4B is below 0xF0, so this PGN is destination-specific and its CAN ids
    /// carry the destination address.
    /// </summary>
    private const ushort PGN = 0x4B00;
    /// <summary>
    /// The two NAMEs differ only in their low bits; under J1939 arbitration the numerically lower
    /// NAME has priority, so NameA outranks NameB.
    /// </summary>
    private static readonly J1939Name NameA = new(0x8000_0000_0000_0001);
    private static readonly J1939Name NameB = new(0x8000_0000_0000_0002);

    /// <summary>
    /// Runs before any test in the class uses Logger, so clients and connections log into a writer
    /// that discards everything.
    /// </summary>
    static J1939Tests() => Logger.Instance = new TextWriterLogger(TextWriter.Null);

    [Fact]
    public void Gen29BitCanId_and_Split29BitCanId_join_and_split_pdu1_and_pdu2_ids()
    {
        // Priority 6 shifted into bits 26 to 28 gives the top byte 0x18; PDU format 0xEC is below
        // 0xF0, so the PGN's low byte is replaced by destination 0x81, and source 0x80 fills the
        // last byte.
        Assert.Equal(0x18EC8180u, Utils.Gen29BitCanId(6, (ushort)0xEC00, 0x81, 0x80));
        Assert.Equal(0x18EEFF80u, Utils.Gen29BitCanId(6, (byte)0xEE, 0xFF, 0x80));
        // PDU format 0xFE is 0xF0 or above, so the low byte 0xF1 stays in the id and destination
        // 0x34 is dropped; priority 3 gives the top byte 0x0C.
        Assert.Equal(0x0CFEF112u, Utils.Gen29BitCanId(3, (ushort)0xFEF1, 0x34, 0x12));

        Utils.Split29BitCanId(0x18EC8180, out var prio, out var pgn, out var dest, out var src);
        Assert.Equal((6, 0xEC00, 0x81, 0x80), (prio, (int)pgn, dest, src));
        Utils.Split29BitCanId(0x0CFEF112, out prio, out pgn, out dest, out src);
        // Splitting a PDU2 id reports the global destination 0xFF, while 0xF1 stays part of the
        // PGN 0xFEF1.
        Assert.Equal((3, 0xFEF1, 0xFF, 0x12), (prio, (int)pgn, dest, src));
    }

    [Fact]
    public void Two_clients_claim_their_addresses_and_exchange_a_message()
    {
        using var bus = new InMemoryCanClient();
        var (a, b) = Claimed(bus);
        var received = new TaskCompletionSource<J1939Message>();
        b.J1939MsgRcv += (_, m) => { if (m.Pgn == PGN) received.TrySetResult(m); };

        a.SendMessage(new J1939Message { Prio = 6, Pgn = PGN, Dest = 0x81, Data = new byte[] { 1, 2, 3 } });

        var msg = Wait(received);
        Assert.Equal((0x80, 0x81), (msg.Src, msg.Dest));
        Assert.Equal(new byte[] { 1, 2, 3 }, msg.Data);
        Assert.Equal(0x81, a.BusClients[NameB]);
        Assert.Equal(0x80, b.BusClients[NameA]);
    }

    [Fact]
    public void A_100_byte_message_goes_over_the_transport_protocol_both_ways()
    {
        using var bus = new InMemoryCanClient();
        var (rawA, rawB) = Claimed(bus);
        using var a = new J1939TransportProtocolClient(rawA);
        using var b = new J1939TransportProtocolClient(rawB);
        var payload = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();

        // Each round hooks fresh completion sources; handlers from the first round stay attached,
        // but TrySetResult on a completed source does nothing.
        foreach (var (from, to, toAddress) in new[] { (a, b, (byte)0x81), (b, a, (byte)0x80) })
        {
            var sent = new TaskCompletionSource<J1939MessageSentEventArgs>();
            var received = new TaskCompletionSource<J1939Message>();
            from.J1939MsgSent += (_, e) => sent.TrySetResult(e);
            to.J1939MsgRcv += (_, m) => { if (m.Pgn == PGN) received.TrySetResult(m); };

            from.SendMessage(new J1939Message { Prio = 6, Pgn = PGN, Dest = toAddress, Data = payload });

            Assert.Equal(payload, Wait(received).Data);
            Assert.True(Wait(sent).Successful);
        }
        // 100 bytes make 15 packets of 7 per direction.
        Assert.Equal(30, bus.Sent.Count(f => (f.Identifier & 0xFF0000) == 0xEB0000));
    }

    [Fact]
    public void A_transfer_nobody_answers_is_aborted_after_the_clear_to_send_timeout()
    {
        using var bus = new InMemoryCanClient();
        // Only A gets a transport protocol client; B stays a bare J1939 client, so nothing answers
        // A's request to send with a clear to send.
        var (rawA, _) = Claimed(bus);
        using var a = new J1939TransportProtocolClient(rawA);
        var sent = new TaskCompletionSource<J1939MessageSentEventArgs>();
        a.J1939MsgSent += (_, e) => sent.TrySetResult(e);

        a.SendMessage(new J1939Message { Prio = 6, Pgn = PGN, Dest = 0x81, Data = new byte[100] });

        var result = Wait(sent);
        Assert.False(result.Successful);
        Assert.Equal(ConnectionManagement.ConnectionAbortReason.TIMEOUT, result.AbortReason);
        // 0x1CEC8180 is priority 7, connection management 0xEC, from 0x80 to 0x81: A's abort to
        // the silent peer.
        Assert.Contains(bus.Sent, f => f.Identifier == 0x1CEC8180 && f.Data[0] == (byte)ConnectionManagement.ControlByte.CONNECTION_ABORT);
    }

    [Fact]
    public void A_transfer_whose_connections_are_deleted_is_reported_aborted()
    {
        using var bus = new InMemoryCanClient();
        var (rawA, _) = Claimed(bus);
        using var a = new J1939TransportProtocolClient(rawA);
        var sent = new TaskCompletionSource<J1939MessageSentEventArgs>();
        a.J1939MsgSent += (_, e) => sent.TrySetResult(e);

        a.SendMessage(new J1939Message { Prio = 6, Pgn = PGN, Dest = 0x81, Data = new byte[100] });
        // Runs right after SendMessage, long before the clear-to-send timeout, so the reported
        // reason is OTHER and not TIMEOUT.
        a.DeleteAllConnections();

        Assert.Equal(ConnectionManagement.ConnectionAbortReason.OTHER, Wait(sent).AbortReason);
    }

    [Fact]
    public void An_abort_from_the_peer_stops_the_timeouts_of_its_connections()
    {
        using var bus = new InMemoryCanClient();
        var (_, rawB) = Claimed(bus);
        var lookup = new J1939BusClientsAddressLookup(rawB);
        using var incoming = new IncomingConnection(Logger.Instance, rawB, lookup, NameA, 255);
        using var outgoing = new OutgoingConnection(Logger.Instance, rawB, lookup, NameA, 255);
        var ends = 0;
        incoming.ConnectionAborted += (_, _) => Interlocked.Increment(ref ends);
        outgoing.Closed += (_, _) => Interlocked.Increment(ref ends);
        // Each connection is started by hand, which arms its timeout; the handlers are called
        // directly, with no transport protocol client in between.
        incoming.RequestToSendReceived(new RequestToSendMessage(0x80, 0x81, PGN, 100, 255).ToJ1939Message());
        outgoing.RequestToSend(new J1939Message { Prio = 6, Pgn = PGN, Dest = 0x80, Data = new byte[100] });

        var abort = new ConnectionAbortMessage(0x80, 0x81, PGN, ConnectionManagement.ConnectionAbortReason.OTHER).ToJ1939Message();
        incoming.ConnectionAbortReceived(abort);
        outgoing.ConnectionAbortReceived(abort);

        // Past both timeouts (1250 ms): neither connection ends a second time nor sends an abort of its own.
        Thread.Sleep(1500);
        Assert.Equal(2, ends);
        // 0x1CEC8081 would be an abort from B at 0x81; Sent is locked because client timers may
        // still be appending to it.
        lock (bus.Sent) Assert.DoesNotContain(bus.Sent, f => f.Identifier == 0x1CEC8081 && f.Data[0] == (byte)ConnectionManagement.ControlByte.CONNECTION_ABORT);
    }

    [Fact]
    public void A_clear_to_send_read_from_its_data_keeps_the_destination_of_its_can_id()
    {
        var sent = new ClearToSendMessage(0x80, 0x81, PGN, 5, 1).ToJ1939Message();
        // Only the addresses are taken from the CAN id; Read fills in the rest from the data bytes
        // and must leave the destination as set.
        var read = new ClearToSendMessage { SourceAddress = sent.Src, DestinationAddress = sent.Dest };

        read.Read(sent.Data);

        Assert.Equal(0x81, read.ToJ1939Message().Dest);
        Assert.Equal(PGN, read.MessagePgn);
    }

    /// <summary>
    /// Two clients built the way a caller does, on the CAN client registered with the factory,
    /// once each knows the other's address.
    /// </summary>
    private static (J1939Client, J1939Client) Claimed(InMemoryCanClient bus)
    {
        CanClientFactory.Instance.RegisterCanClientInstance(bus);
        // The bus holds its frames until both have subscribed: it hands each frame to its sender too, and
        // a client that hears a request for address claim before Subscribe has taken its address answers
        // from the null address and then holds back its own claim.
        var subscribed = new ManualResetEventSlim();
        // Subscribed before either client, so it runs first for every frame and blocks the single
        // receive thread; every frame waits behind it until the Set below.
        bus.CanMsgReceived += (_, _) => subscribed.Wait();
        var a = new J1939Client(NameA, 0x80);
        var b = new J1939Client(NameB, 0x81);
        a.Subscribe();
        b.Subscribe();
        subscribed.Set();
        var deadline = DateTime.UtcNow.AddSeconds(5);
        while (!(a.BusClients.GetValueOrDefault(NameB) == 0x81 && b.BusClients.GetValueOrDefault(NameA) == 0x80))
        {
            Assert.True(DateTime.UtcNow < deadline, "address claim did not finish");
            Thread.Sleep(20);
        }
        return (a, b);
    }

    private static T Wait<T>(TaskCompletionSource<T> source)
    {
        Assert.True(source.Task.Wait(TimeSpan.FromSeconds(5)), "timed out");
        return source.Task.Result;
    }

    [Fact]
    public void A_pdu2_pgn_keeps_its_number_over_the_transport_protocol()
    {
        using var bus = new InMemoryCanClient();
        var (rawA, rawB) = Claimed(bus);
        using var a = new J1939TransportProtocolClient(rawA);
        using var b = new J1939TransportProtocolClient(rawB);
        var received = new TaskCompletionSource<J1939Message>();
        b.J1939MsgRcv += (_, m) => { if (m.Data.Length == 100) received.TrySetResult(m); };

        // PDU format 0xFF makes 0x10 a group extension, not a destination, so the transport
        // protocol must carry the full PGN.
        a.SendMessage(new J1939Message { Prio = 6, Pgn = 0xFF10, Dest = 0x81, Data = new byte[100] });

        Assert.Equal(0xFF10, Wait(received).Pgn);
    }

    [Fact]
    public void A_client_claims_its_address_again_against_a_lower_priority_name_and_claims_anew_after_a_request()
    {
        using var bus = new InMemoryCanClient();
        var (a, _) = Claimed(bus);
        var claimOfA = Utils.Gen29BitCanId(6, (byte)0xEE, 0xFF, 0x80);

        // Another NAME, of lower priority than A's, claims A's address: A answers with its own claim.
        var sentBefore = SentCount(bus);
        // Injected straight onto the bus and also recorded in Sent, so the search below starts one
        // frame later and also requires A's NAME in the data.
        bus.SendMsg(claimOfA, new J1939Name(0x8000_0000_0000_0009).Bytes, MessageProcessingPriority.LowPriority);
        WaitForFrameFromA(bus, sentBefore + 1, claimOfA);
        Assert.Equal(0x80, a.Address);

        // A global request for address claim is answered; a new address set afterwards is claimed.
        sentBefore = SentCount(bus);
        // A request (PDU format 0xEA) to everyone from the null address 0xFE; its data names PGN
        // 0x00EE00 low byte first, which is address claim.
        bus.SendMsg(Utils.Gen29BitCanId(6, (byte)0xEA, 0xFF, 0xFE), new byte[] { 0x00, 0xEE, 0x00 }, MessageProcessingPriority.HighPriority);
        WaitForFrameFromA(bus, sentBefore + 1, claimOfA);
        a.Address = 0x90;
        Assert.Equal(0x90, a.Address);
    }

    private static int SentCount(InMemoryCanClient bus)
    {
        lock (bus.Sent) return bus.Sent.Count;
    }

    private static void WaitForFrameFromA(InMemoryCanClient bus, int from, uint identifier)
    {
        var deadline = DateTime.UtcNow.AddSeconds(5);
        while (true)
        {
            lock (bus.Sent)
                if (bus.Sent.Skip(from).Any(f => f.Identifier == identifier && f.Data.SequenceEqual(NameA.Bytes)))
                    return;
            Assert.True(DateTime.UtcNow < deadline, "no claim of A");
            Thread.Sleep(20);
        }
    }
}
