namespace SpreaderToolbox.Synchronization.Entities.Tests;

public sealed class RevisionTests
{
    [Fact]
    public async Task ResolverAsksAllThreeSitesAndResolvesAgainWhileThePostprocessorAsks()
    {
        var post = new Postprocessor(reevaluations: 2);
        // The sources are left, local and right; the postprocessor asks for two more passes.
        var resolver = new VersionSourceRevisionInfoResolver<string>(new Source(3u), new Source(EntityVersion.MISSING), new Source(1u), post);

        var info = await resolver.Resolve("d1");

        Assert.Equal("3, MISSING, 1", info.ToString(RevisionInfoFormat.COMPACT));
        // Two reevaluations plus the final processed pass make three passes.
        Assert.Equal(3, post.Passes);
        // This postprocessor never stops asking for another pass.
        var endless = new Postprocessor(int.MaxValue);
        await new VersionSourceRevisionInfoResolver<string>(new Source(1u), new Source(1u), new Source(1u), endless).Resolve("d1");
        // The resolver still stops after six passes.
        Assert.Equal(6, endless.Passes);
    }

    [Fact]
    public void VersionsOrderUnknownBelowMissingBelowAnySetVersion()
    {
        Assert.True(EntityVersion.UNKNOWN < EntityVersion.MISSING);
        Assert.True(EntityVersion.MISSING < EntityVersion.UNSPECIFIED_LOWEST);
        Assert.True(new EntityVersion(7) < EntityVersion.UNSPECIFIED_HIGHEST);
        // The same versions are accepted with a real id in StrategyTests, so EntityId.None is what
        // is refused here.
        Assert.Throws<ArgumentException>(() => new RevisionInfo(typeof(string), EntityId.None, 1u, 1u, 1u));
    }

    [Fact]
    public void MachineNumberIsThreePartCharactersAndSevenDigitsStoredUpperCase()
    {
        // Lower-case input is stored upper case; the first three characters form the part number.
        var number = new MachineNumber("za41234567");
        Assert.Equal("ZA41234567", number.ToString());
        Assert.Equal("ZA4", number.PartNumber);
        // Nine characters, one digit short, are invalid.
        Assert.False(MachineNumber.IsValid("ZA4123456"));
        Assert.Throws<ArgumentException>(() => new MachineNumber("ZA4-1234567"));
    }

    private sealed class Source(EntityVersion version) : IEntityVersionSource
    {
        public Task<EntityVersion> Determine(EntityId id, CancellationToken cancellationToken = default) => Task.FromResult(version);
    }

    private sealed class Postprocessor(int reevaluations) : IRevisionInfoPostprocessor
    {
        public int Passes { get; private set; }

        public Task<PostprocessedRevisionInfo> Process(RevisionInfo info, CancellationToken cancellationToken) =>
            Task.FromResult(new PostprocessedRevisionInfo(info, Passes++ < reevaluations ? PostprocessingOutcome.REEVALUATE : PostprocessingOutcome.PROCESSED));
    }
}
