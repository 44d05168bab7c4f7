using Microsoft.Extensions.Logging.Abstractions;
using SpreaderToolbox.Synchronization.Entities.Strategies;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Entities.Tests;

public sealed class StrategyTests
{
    private static readonly EntityVersion Missing = EntityVersion.MISSING, Unknown = EntityVersion.UNKNOWN;
    private readonly List<string> performed = new();

    /// <summary>
    /// Left is the complete site and right the reduced one. Each step is named "FROM&gt;TO" and
    /// records itself in performed when run.
    /// </summary>
    private ISynchronizationPlan Plan(EntityVersion left, EntityVersion local, EntityVersion right)
    {
        var options = new DefaultSynchronizationStrategyOptions(
            new SiteInfo(EntitySite.SelmeRoApi, "api", DataCapabilities.COMPLETE_ENTITIES),
            new SiteInfo(EntitySite.ProductDatabase, "machine", DataCapabilities.REDUCED_ENTITIES),
            new Steps(performed));
        var strategy = new DefaultSynchronizationStrategy(options, NullLoggerFactory.Instance);
        return strategy.Resolve(new RevisionInfo(typeof(string), "d1", left, local, right));
    }

    private static string[] Describe(ISynchronizationPlan plan) => plan.Steps.Select(s => s.ToString()!).ToArray();

    [Fact]
    public void NewerRemoteVersionIsPulledAndPushedOnToTheOlderSite()
    {
        // Only the newest site is pulled from, then the local copy is pushed to each site that is
        // older.
        Assert.Equal(["LEFT>LOCAL", "LOCAL>RIGHT"], Describe(Plan(3u, 2u, 1u)));
        // The newer reduced site is pulled from just the same, and only the older backend is
        // pushed to.
        Assert.Equal(["RIGHT>LOCAL", "LOCAL>LEFT"], Describe(Plan(2u, 2u, 5u)));
    }

    [Fact]
    public void NewerLocalVersionIsPushedToEveryOlderOrMissingSite()
    {
        // A missing site counts as older and is pushed to.
        Assert.Equal(["LOCAL>LEFT", "LOCAL>RIGHT"], Describe(Plan(1u, 2u, Missing)));
        // Equal versions everywhere need no steps.
        Assert.Empty(Plan(2u, 2u, 2u).Steps);
    }

    [Fact]
    public void ConflictIsMergedLocallyFromTheCompleteSiteThenTheHighestAndPushedEverywhere()
    {
        // Both remote copies are newer and differ, so both are merged into the local copy, the
        // complete site first. The result is then pushed to both.
        Assert.Equal(["LEFT>LOCAL", "RIGHT>LOCAL", "LOCAL>LEFT", "LOCAL>RIGHT"], Describe(Plan(2u, 1u, 3u)));
    }

    [Fact]
    public void MissingLocalCopyIsFetchedWholeFromTheCompleteSiteAndUnknownSitesAreLeftOut()
    {
        // A missing local copy is fetched from the complete site even though it is the newest
        // anyway.
        Assert.Equal(["LEFT>LOCAL", "LOCAL>RIGHT"], Describe(Plan(2u, Missing, 1u)));
        Assert.Equal(["LOCAL>LEFT"], Describe(Plan(1u, 2u, Unknown)));
        // An unknown local version yields no plan at all.
        Assert.Empty(Plan(3u, Unknown, 1u).Steps);
    }

    [Fact]
    public void OptionsRefuseTwoReducedSites()
    {
        // At least one of the two sites must hold complete entities.
        Assert.Throws<ArgumentException>(() => new DefaultSynchronizationStrategyOptions(
            new SiteInfo(EntitySite.LEFT, "a", DataCapabilities.REDUCED_ENTITIES),
            new SiteInfo(EntitySite.RIGHT, "b", DataCapabilities.REDUCED_ENTITIES), new Steps(performed)));
    }

    [Fact]
    public async Task PlanRunsItsStepsInOrderAndStopsAtTheFirstFailure()
    {
        var context = new MutableContext(DateTimeOffset.UtcNow, CancellationToken.None);
        await Plan(1u, 2u, Missing).Perform(context);
        Assert.Equal(["LOCAL>LEFT", "LOCAL>RIGHT"], performed);

        performed.Clear();
        var failing = new MutableContext(DateTimeOffset.UtcNow, CancellationToken.None);
        var plan = Plan(3u, 2u, 1u);
        ((Step)plan.Steps[0]).Fails = true;
        await Assert.ThrowsAsync<InvalidOperationException>(() => plan.Perform(failing));
        Assert.Equal(["LEFT>LOCAL"], performed);
        // The failure is both thrown and recorded in the context.
        Assert.IsType<InvalidOperationException>(Assert.Single(failing.Failures));
    }

    private sealed class Steps(List<string> performed) : IStrategyFactory
    {
        /// <summary>
        /// One step per direction; each plan step is one Create call.
        /// </summary>
        public IReadOnlyList<ISynchronization> Create(EntityId entityId, EntitySite fromSite, EntitySite toSite) =>
            [new Step($"{fromSite}>{toSite}", performed)];
    }

    private sealed class Step(string name, List<string> performed) : ISynchronization
    {
        public bool Fails { get; set; }

        public Task Perform(IMutableContext context, CancellationToken cancellationToken)
        {
            performed.Add(name);
            return Fails ? Task.FromException(new InvalidOperationException(name)) : Task.CompletedTask;
        }

        public override string ToString() => name;
    }
}
