using Microsoft.Extensions.Logging.Abstractions;
using Selviria.IoM.AppFramework.CAN.Configuration;
using Selviria.IoM.AppFramework.CAN.Exceptions;
using Selviria.IoM.AppFramework.CAN.Setup;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.ErrorHandling;
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.AppFramework.Core.Supervision;
using Selviria.IoM.AppFramework.Core.Tests;
using Zenvabex.API.Can;
using Zenvabex.API.J1939;
using Zenvabex.Can;
using Zenvabex.Can.PeakDriver;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Selviria.IoM.AppFramework.CAN.Tests;

public class J1939Tests
{
    /// <summary>
    /// Incremented before use, so the first node gets channel 0x52; the static counter is never
    /// reset, so every node in the run gets its own channel name.
    /// </summary>
    private static int nextChannel = 0x51;

    /// <summary>One framework with CAN on a channel of the in-memory PCAN bus and J1939 on top.</summary>
    private sealed class Node : IDisposable
    {
        public Node(byte id, byte address, bool supervised, bool arbitraryAddressCapable = false)
        {
            Setup = Framework.Setup(new TestPlatform(), NullLoggerFactory.Instance)
                .WithDependencyContainer(new TestContainer(), Framework.Options.UseExternalContainer);
            Setup.WithCAN<CanDriverPcan>();
            Setup.RegisterSingleton<IPcanWrapper, PcanWrapper>();
            Setup.RegisterSingleton<IPcanDriverConfiguration>(new PcanDriverConfiguration { Channel = "0x" + Interlocked.Increment(ref nextChannel).ToString("X") });
            // Only the first NAME byte differs between nodes, so it decides which node wins a
            // contested address.
            Setup.WithJ1939(new J1939Name(new byte[] { id, 0, 0, 0, 0, 0, 0, 0x80 }), address, supervised);
            Setup.Configuration.GetSection<IJ1939ConfigurationSection>().ArbitraryAddressCapable = arbitraryAddressCapable;
            Setup.Apply();
            J1939 = Setup.Resolve<IJ1939>();
        }

        public FrameworkSetup Setup { get; }
        public IJ1939 J1939 { get; }

        public void Dispose()
        {
            // J1939 goes first, before the CAN hardware it sends through.
            J1939.Dispose();
            Setup.Resolve<ICanHardware>().Dispose();
        }
    }

    private static async Task<J1939Message> Exchange(Node from, Node to, byte[] data)
    {
        // Only the test PGN completes the task, and TrySetResult ignores any later match.
        var received = new TaskCompletionSource<J1939Message>();
        to.J1939.Received += (s, e) => { if (e.Message.Pgn == 0xEF00) received.TrySetResult(e.Message); };
        // The handler is attached before Write, so a fast delivery cannot be missed.
        Assert.True(await from.J1939.Write(new J1939Message { Prio = 6, Pgn = 0xEF00, Src = from.J1939.ClientInfo.Address, Dest = to.J1939.ClientInfo.Address, Data = data }));
        // The five-second bound turns a lost message into a failure instead of a hang.
        return await received.Task.WaitAsync(TimeSpan.FromSeconds(5));
    }

    [Fact]
    public async Task ClaimedNodesWriteAndReceiveShortAndLongMessages()
    {
        using var a = new Node(1, 0x10, false);
        using var b = new Node(2, 0x11, false);
        await a.J1939.Subscribe();
        await b.J1939.Subscribe();

        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, (await Exchange(a, b, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 })).Data);
        // 40 bytes do not fit in one 8-byte frame, so this exchange needs multi-packet transport.
        var large = Enumerable.Range(0, 40).Select(i => (byte)i).ToArray();
        Assert.Equal(large, (await Exchange(b, a, large)).Data);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task ATakenAddressIsLeftForAnotherOnlyWhenArbitraryAddressCapable(bool arbitrary)
    {
        using var a = new Node(5, 0x40, false);
        // Node a has the lower NAME (id 5 against 6), so it keeps 0x40 and b must yield.
        using var b = new Node(6, 0x40, false, arbitrary);
        await a.J1939.Subscribe();
        await b.J1939.Subscribe();

        Assert.Equal(0x40, a.J1939.ClientInfo.Address);
        Assert.NotEqual(0x40, b.J1939.ClientInfo.Address);
        // Without arbitrary address capability b ends at 0xFE or above, with no usable address;
        // with it, b claims another address below 0xFE.
        Assert.Equal(arbitrary, b.J1939.ClientInfo.Address < 0xFE);
    }

    [Fact]
    public async Task SupervisionReportsAMessageOlderThanTheWarningDelay()
    {
        using var a = new Node(3, 0x20, false);
        // Only b is supervised, so only b can report slow messages.
        using var b = new Node(4, 0x30, true);
        var reported = new List<Exception>();
        b.Setup.Resolve<IErrorProviderService>().ErrorOccurred += (s, e) => reported.Add(e.Exception);
        await a.J1939.Subscribe();
        await b.J1939.Subscribe();

        // PCAN stamps frames from the driver's start, so every one is far older than 500 ms.
        var message = await Exchange(a, b, new byte[] { 9, 9, 9, 9, 9, 9, 9, 9 });
        // Raising the delay after the first exchange keeps the second message from being reported,
        // which is why exactly one report is expected.
        b.Setup.Configuration.GetSection<ISupervisorConfigurationSection>().SlowMessageWarningDelay = TimeSpan.MaxValue;
        await Exchange(a, b, new byte[] { 8, 8, 8, 8, 8, 8, 8, 8 });

        var slow = Assert.Single(reported.OfType<SlowMessageException>(), e => e.SlowMessage.Pgn == 0xEF00);
        Assert.Equal(message.Data, slow.SlowMessage.Data);
        Assert.Equal(1010, slow.ErrorCode);
    }
}
