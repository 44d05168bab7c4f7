using Zenvabex.API.ISO15765overJ1939;
using Zenvabex.API.J1939;
using Zenvabex.API.Uds;
using Zenvabex.API.Uds.DID;
using Zenvabex.API.Uds.Transport;
using Zenvabex.ISO15765overJ1939;
using Zenvabex.Exceptions.Uds;
using Zenvabex.SAK;

namespace Zenvabex.Tests;

/// <summary>
/// A tester (0x10) and an ECU (0x20); the ECU answers over the library's ISO-TP with the given replies.
/// </summary>
public sealed class TesterAndEcu : IDisposable
{
    public readonly Node Tester = new Node(), Ecu = new Node();

    public TesterAndEcu(Func<byte[], byte[]> answer = null)
    {
        // A constructor cannot await, so both claims are completed here before any test sends.
        Tester.Get<IJ1939NetworkManager>().SubscribeAsync(new J1939Name(new byte[] { 1, 0, 0, 0, 0, 0, 0, 0x80 }), 0x10).Wait();
        Ecu.Get<IJ1939NetworkManager>().SubscribeAsync(new J1939Name(new byte[] { 2, 0, 0, 0, 0, 0, 0, 0x80 }), 0x20).Wait();
        var ecuIsoTp = Ecu.Get<IIsoTpOverJ1939>();
        // Without an answer function the ECU receives but never replies, which the timeout test
        // relies on.
        if (answer != null)
        {
            ecuIsoTp.J1939MsgRcv += async (s, request) => await ecuIsoTp.SendMessageAsync(
                new J1939Message { Prio = 6, Pgn = 0xDA00, Src = 0x20, Dest = request.Src, Data = answer(request.Data) });
        }
    }

    /// <summary>
    /// The connection targets the ECU's address 0x20.
    /// </summary>
    public IUdsConnection Connect(SeedAndKey seedAndKey = null) => Tester.Get<IUdsClient>().CreateConnection(seedAndKey, new UdsConfig { Dest = 0x20 });

    public void Dispose()
    {
        Tester.Dispose();
        Ecu.Dispose();
    }
}

public class IsoTpTests
{
    [Fact]
    public async Task MultiFrameMessageArrivesWhole()
    {
        using var nodes = new TesterAndEcu();
        var received = new TaskCompletionSource<J1939Message>();
        nodes.Ecu.Get<IIsoTpOverJ1939>().J1939MsgRcv += (s, m) => received.TrySetResult(m);
        // 50 bytes exceed an ISO-TP single frame, so the message goes as first and consecutive
        // frames.
        var data = Enumerable.Range(1, 50).Select(i => (byte)i).ToArray();

        var status = await nodes.Tester.Get<IIsoTpOverJ1939>().SendMessageAsync(new J1939Message { Prio = 6, Pgn = 0xDA00, Src = 0x10, Dest = 0x20, Data = data });

        Assert.Equal(SendStatus.Complete, status);
        Assert.Equal(data, (await received.Task.WaitAsync(TimeSpan.FromSeconds(5))).Data);
    }
}

public class UdsTests
{
    /// <summary>
    /// Only ReadDataByIdentifier (0x22) of DID F186 gets a positive answer (0x62), with session
    /// 0x03, the extended session. Anything else gets a negative response (0x7F) with code 0x31,
    /// request out of range.
    /// </summary>
    private static byte[] Ecu(byte[] request) =>
        request[0] == 0x22 && request[1] == 0xF1 && request[2] == 0x86 ? new byte[] { 0x62, 0xF1, 0x86, 0x03 } : new byte[] { 0x7F, request[0], 0x31 };

    [Fact]
    public async Task ReadDataByIdentifierParsesTheDid()
    {
        using var nodes = new TesterAndEcu(Ecu);

        var response = await nodes.Connect().SvcReadDataByIdentifierAsync(0xF186, "F186");

        Assert.Equal(UDS_SESSION.EXTENDED, response.GetTypedDiagnosticData<DidF186>().ActiveSession);
    }

    [Fact]
    public async Task NegativeResponseThrowsWithItsCode()
    {
        using var nodes = new TesterAndEcu(Ecu);

        var e = await Assert.ThrowsAsync<ZenvabexUdsClientNrcException>(() => nodes.Connect().SvcReadDataByIdentifierAsync(0x1234, "1234"));

        Assert.Equal(0x31, e.Nrc);
    }

    [Fact]
    public async Task SecurityAccessSendsTheKeyOfTheRegisteredAlgorithm()
    {
        // The key depends on the security level, so it is computed for level 1, the level
        // requested below.
        Func<byte[], int, byte[]> algorithm = (seed, level) => seed.Select(b => (byte)(b ^ 0x5A ^ level)).ToArray();
        byte[] seed = { 0x11, 0x22, 0x33, 0x44 };
        byte[] expectedKey = algorithm(seed, 1);
        // Sub-function 0x01 requests the seed and 0x02 sends the key. A wrong key or an unexpected
        // request gets negative code 0x35, invalid key.
        using var nodes = new TesterAndEcu(request => request switch
        {
            [0x27, 0x01] => new byte[] { 0x67, 0x01 }.Concat(seed).ToArray(),
            [0x27, 0x02, ..] when request.Skip(2).SequenceEqual(expectedKey) => new byte[] { 0x67, 0x02 },
            _ => new byte[] { 0x7F, request[0], 0x35 },
        });
        var manager = nodes.Tester.Get<ISeedAndKeyManager>();
        manager.Register("Selviria", algorithm);

        var response = await nodes.Connect(manager.GetSeedAndKeyCalculation("Selviria")).SvcSecurityAccessAsync(1);

        // The response carries the send-key sub-function, 2, for level 1.
        Assert.Equal(2, response.SecLevel);
    }

    [Fact]
    public async Task SecurityAccessWithoutAnAlgorithmSendsNoKey()
    {
        var keysSent = 0;
        using var nodes = new TesterAndEcu(request =>
        {
            if (request[1] == 0x02) keysSent++;
            // This ECU accepts any key, so only the tester's own refusal keeps the count at 0.
            return request[1] == 0x01 ? new byte[] { 0x67, 0x01, 0x12, 0x34 } : new byte[] { 0x67, 0x02 };
        });

        await Assert.ThrowsAsync<NotSupportedException>(() => nodes.Connect(nodes.Tester.Get<ISeedAndKeyManager>().GetSeedAndKeyCalculation("Jalnonix")).SvcSecurityAccessAsync(1));
        Assert.Equal(0, keysSent);
    }

    [Fact]
    public async Task RequestsStillQueuedWhenTheTransportIsDisposedEnd()
    {
        using var nodes = new TesterAndEcu();
        var transport = nodes.Tester.Get<IUdsTransport>();
        // Both requests carry 2-second timeouts.
        UdsRequestInformation Request() => new UdsRequestInformation(0x10, 0x20, 6, 0x22, new byte[] { 0xF1, 0x86 },
            UDS_PGN.UDS_PHYSICAL_REQUEST, TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(2));
        // The ECU does not answer, so the first request waits for its timeout and the second stays queued.
        var first = transport.RequestDataAsync(Request());
        var second = transport.RequestDataAsync(Request());

        // Disposal happens while the first request is still waiting and the second is queued.
        transport.Dispose();

        // The 10-second bound is far beyond the 2-second timeouts. A request that hangs ends in a
        // TimeoutException, which is not an OperationCanceledException, so the test fails instead
        // of hanging.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => second.WaitAsync(TimeSpan.FromSeconds(10)));
    }
}
