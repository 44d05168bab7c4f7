using Zenvabex.API.Can;

namespace Zenvabex.Tests;

public class CanDriverTests
{
    [Fact]
    public void SocketCanReportsAMissingCanInterfaceOrKernelSupport()
    {
        using var node = new Node(CanDriverType.SocketCanLinux);
        node.Get<ICanDriverConfiguration>().Channel = "can9";

        Assert.Throws<InvalidOperationException>(() => node.Get<ICanHardware>().Init());
        Assert.False(node.Get<ICanHardware>().IsInitialized);
    }

    [Fact]
    public void ACanFdFrameFromTheSocketKeepsAllItsDataBytes()
    {
        // struct canfd_frame: identifier with the extended flag, length 12, flags, 64 data bytes.
        var bytes = new byte[72];
        BitConverter.GetBytes(0x98EF2010u).CopyTo(bytes, 0);
        bytes[4] = 12;
        Enumerable.Range(1, 12).ToList().ForEach(i => bytes[7 + i] = (byte)i);

        var frame = new NorraLix.SocketCan.CanComLx.CanFrame(bytes);

        Assert.Equal(0x18EF2010, frame.Id);
        Assert.Equal(Enumerable.Range(1, 12).Select(i => (byte)i), frame.Data);
    }

    [Fact]
    public async Task TheSenderMayDisposeTheNodeAsSoonAsItsFrameIsOut()
    {
        var node = new Node();
        var client = node.Get<ICanClient>();
        // The worker pauses 100 ms after each frame, so the second send is awaited before it goes out;
        // like the J1939 stack, the test then resumes wherever that send completes.
        client.SetInterFrameDelay(100_000);
        _ = client.SendMsgAsync(new CanMessage());

        Assert.True(await client.SendMsgAsync(new CanMessage()).ConfigureAwait(false));
        node.Dispose();
    }

    [Fact]
    public async Task SendsStillQueuedWhenTheClientIsDeinitializedComplete()
    {
        using var node = new Node();
        var client = node.Get<ICanClient>();
        // The worker pauses 100 ms after the first frame, so the others are still queued at the deinit.
        client.SetInterFrameDelay(100_000);
        var sends = Enumerable.Range(0, 3).Select(_ => client.SendMsgAsync(new CanMessage())).ToArray();

        await node.Get<ICanHardware>().DeinitAsync();

        await Task.WhenAll(sends).WaitAsync(TimeSpan.FromSeconds(5));
    }
}
