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
}
