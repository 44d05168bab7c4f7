using Microsoft.Extensions.Logging.Abstractions;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.IoM.ProductDatabase.Protocol;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Mappings.Properties;
using SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase;
using SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase.States;
using SpreaderToolbox.Synchronization.Policies;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.Tests;

public sealed class DiaryIndexTests
{
    /// <summary>
    /// Connected from the start, so every read succeeds once the timeouts set by a test are used
    /// up.
    /// </summary>
    private readonly Machine machine = new() { Connected = true };
    private readonly DiaryIndex index;

    public DiaryIndexTests()
    {
        index = new DiaryIndex(machine, PolicyProvider.CreateRegistry(), machine, NullLoggerFactory.Instance);
        // Product 32 carries no diary id and product 33 carries diary "d1" at version 7, so both
        // slots are taken and the next free one is 34.
        machine.SetProduct(new ProductBuilder(32, ProductStatus.ACTIVE).AddProperty(ProductPropertyKeys.FERTILIZER_NAME.Key, new byte[] { 1 }).Build());
        machine.SetProduct(new ProductBuilder(33, ProductStatus.ACTIVE)
            .AddProperty(ProductPropertyKeys.DIARYOBJECT_ID.Key, System.Text.Encoding.ASCII.GetBytes("d1"))
            .AddProperty(ProductPropertyKeys.VERSION.Key, new VersionProperty().Encode(new Diary { diaryVersion = 7 }))
            .Build());
    }

    [Fact]
    public async Task IndexReadsTheMachinesDiariesAfterATimedOutReadAndHandsOutTheNextFreeSlot()
    {
        // The first index read throws a TimeoutException, so a fully loaded state proves Reload
        // tries again.
        machine.TimeoutsLeft = 1;

        await index.Reload();

        Assert.Equal(LoadState.FULLYLOADED, index.State);
        Assert.Equal(new DiaryInfo(33, "d1", 7u), index.InfoFor("d1"));
        Assert.Equal(34, index.NextFreeProductId());
        // A diary that is absent from a loaded machine is MISSING and has no product id.
        Assert.Equal(new DiaryInfo(DiaryInfo.NO_PRODUCTID, "d2", EntityVersion.MISSING), index.InfoFor("d2"));
    }

    [Fact]
    public async Task UnreachableMachineLeavesVersionsUnknownAndFallbacksShareTheUnassignedSlot()
    {
        // Every read now throws, so the load fails and versions read as UNKNOWN rather than
        // MISSING.
        machine.Connected = false;

        await index.Reload();
        index.AddFallbackFor("d1");
        index.AddFallbackFor("d2");

        Assert.Equal(LoadState.FAILED, index.State);
        Assert.Equal(EntityVersion.UNKNOWN, index.InfoFor("d1").Version);
        // Two fallbacks leave a single entry in the index.
        Assert.Single(index);
    }
}
