using Microsoft.Extensions.Logging.Abstractions;
using Plugin.BLE.Spreader;
using Selviria.IoM.AppFramework.CAN;
using Selviria.IoM.AppFramework.CAN.Setup;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.AppFramework.Core.Tests;
using Selviria.IoM.ProductDatabase.Configuration;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.IoM.ProductDatabase.Participants;
using Selviria.IoM.ProductDatabase.Protocol;
using Selviria.IoM.ProductDatabase.Setup;
using Zenvabex.API.Can;
using Zenvabex.API.J1939;
using Zenvabex.Can;
using Zenvabex.Can.PeakDriver;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Selviria.IoM.ProductDatabase.Tests;

public class ProductDatabaseTests
{
    /// <summary>
    /// These are the J1939 addresses of the app node and the machine node. The machine node gets
    /// APP as its remote address.
    /// </summary>
    private const byte APP = 0xDA, MACHINE = 0xA0;
    /// <summary>
    /// This counter is static and never reset, so every Node in the run gets its own channel. The
    /// first Node gets "0x62", because the increment comes before use.
    /// </summary>
    private static int nextChannel = 0x61;

    /// <summary>A framework with CAN on a channel of the in-memory PCAN bus, J1939 and the product database.</summary>
    private sealed class Node : IDisposable
    {
        /// <summary>
        /// The id goes into the first byte of the J1939 name, so the two nodes of a test claim
        /// different names.
        /// </summary>
        public Node(byte id, byte address, Action<FrameworkSetup> withProductDatabase)
        {
            Setup = Framework.Setup(new TestPlatform(), NullLoggerFactory.Instance)
                .WithDependencyContainer(new TestContainer(), Framework.Options.UseExternalContainer);
            Setup.WithCAN<CanDriverPcan>();
            Setup.RegisterSingleton<IPcanWrapper, PcanWrapper>();
            Setup.RegisterSingleton<IPcanDriverConfiguration>(new PcanDriverConfiguration { Channel = "0x" + Interlocked.Increment(ref nextChannel).ToString("X") });
            Setup.WithJ1939(new J1939Name(new byte[] { id, 0, 0, 0, 0, 0, 0, 0x80 }), address);
            withProductDatabase(Setup);
            // Services can only be resolved after Apply.
            Setup.Apply();
            J1939 = Setup.Resolve<IJ1939>();
        }

        public FrameworkSetup Setup { get; }
        public IJ1939 J1939 { get; }

        /// <summary>
        /// The CAN hardware is disposed last, after the status sender and the J1939 stack.
        /// </summary>
        public void Dispose()
        {
            Setup.Resolve<IStatusSenderService>().Dispose();
            J1939.Dispose();
            Setup.Resolve<ICanHardware>().Dispose();
        }
    }

    private static Node App() => new(1, APP, setup => setup.WithProductDatabase(ServerType.APP_VIA_BLE));

    [Fact]
    public async Task TheAppSetsActivatesAndReadsBackAProductOnTheMachine()
    {
        using var app = App();
        var machine = new Machine();
        using var spreader = new Node(2, MACHINE, setup => setup.WithProductDatabase(machine, machine));
        // The machine node sends to the app node's address.
        spreader.Setup.Configuration.GetSection<IProductDatabaseConfigurationSection>().RemoteAddress = APP;
        // Both J1939 stacks are subscribed before either status sender starts.
        await app.J1939.Subscribe();
        await spreader.J1939.Subscribe();

        var participants = app.Setup.Resolve<IParticipantInfoService>();
        var clientKnown = new TaskCompletionSource();
        // TrySetResult is used because the event may be raised again after the task has been
        // completed.
        participants.ClientInfoChanged += (s, e) => clientKnown.TrySetResult();
        await app.Setup.Resolve<IStatusSenderService>().Start();
        await spreader.Setup.Resolve<IStatusSenderService>().Start();
        // WaitAsync throws a TimeoutException if the client info has not changed within 5 s.
        await clientKnown.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(ClientStatus.READY_FOR_TRANSMISSION, participants.ClientInfo!.Status);

        var service = app.Setup.Resolve<IProductDatabaseService>();
        // The trailing spaces are part of the value and must come back byte for byte below.
        var name = "KAS 27              "u8.ToArray();
        // Properties are read back in the order they are added here, 32000 before 29999, not
        // sorted by key.
        var product = service.CreateProductBuilder(32, ProductStatus.ACTIVE)
            .AddProperty(32000, BitConverter.GetBytes(1.05f))
            .AddProperty(29999, name)
            .Build();
        // Writes to the machine run inside ApproveAndTransmitData, announced as
        // NEW_DATA_AVAILABLE.
        await app.Setup.Resolve<DefaultServer>().ApproveAndTransmitData(DataAvailabilityStatus.NEW_DATA_AVAILABLE, async ct =>
        {
            await service.SetProduct(product, ct);
            await service.ActivateProduct(32, ct);
        });

        var index = await service.ReadIndex();
        var info = Assert.Single(index.InfoFor(32).Products);
        Assert.Equal((32, 2, true), (info.Id, info.PropertyCount, info.IsActive));
        var read = await service.GetProduct(32);
        Assert.Equal(new ushort[] { 32000, 29999 }, read.Properties.Select(p => p.Key));
        Assert.Equal(name, read.Properties[1].Value.ToArray());

        // An active product cannot be deleted, and the rejection carries an acknowledgement code.
        var rejected = await Assert.ThrowsAsync<RejectException>(() => service.DeleteProduct(32));
        Assert.Equal(AcknowledgementCode.DELETE_NOT_POSSIBLE_PRODUCT_IS_ACTIVE, rejected.Code);
    }

    [Fact]
    public async Task ARequestTimesOutWhenTheMachineStaysSilent()
    {
        // This test has no machine node and starts no status sender, so nothing answers the
        // request.
        using var app = App();
        await app.J1939.Subscribe();
        var service = app.Setup.Resolve<IProductDatabaseService>();

        await Assert.ThrowsAsync<TimeoutException>(() => service.ActivateProduct(32));
    }
}
