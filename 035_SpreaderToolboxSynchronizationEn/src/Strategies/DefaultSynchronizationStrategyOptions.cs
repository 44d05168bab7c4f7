using System;

namespace SpreaderToolbox.Synchronization.Entities.Strategies;

/// <summary>
/// Options for synchronization.
/// </summary>
public sealed class DefaultSynchronizationStrategyOptions {
    /// <summary>
    /// Constructs a new DefaultSynchronizationStrategyOptions instance.
    /// </summary>
    /// <param name="left">The left site.</param>
    /// <param name="right">The right site.</param>
    /// <param name="strategies">The strategies for synchronization.</param>
    public DefaultSynchronizationStrategyOptions(
        SiteInfo left,
        SiteInfo right,
        IStrategyFactory strategies
    ) {
        // The site tags must match their positions, so that left and right cannot be swapped.
        EnsureSite(left, EntitySite.LEFT);
        EnsureSite(right, EntitySite.RIGHT);
        // The strategy needs at least one remote site with complete entities to restore a reduced
        // local site.
        EnsureHasCompleteEntitiesSite(left, right);
        Left = left;
        Right = right;
        Strategies = strategies;
    }

    /// <summary>
    /// Information about the left site.
    /// </summary>
    public SiteInfo Left { get; }

    /// <summary>
    /// Information about the right site.
    /// </summary>
    public SiteInfo Right { get; }

    /// <summary>
    /// The synchronization strategies working on the sites.
    /// </summary>
    public IStrategyFactory Strategies { get; }

    /// <summary>
    /// The selected conflict resolution strategy or MERGE_LOCALLY if not set.
    /// </summary>
    public ConflictResolutionStrategy ConflictResolution { get; set; } = ConflictResolutionStrategy.MERGE_LOCALLY;

    private static void EnsureSite(SiteInfo info, EntitySite site) {
        if (info.Site != site) {
            throw new ArgumentException(
                $"Wrong site given. Expected {info} to have site {site}"
            );
        }
    }

    /// <summary>
    /// Passes if either site has the flag. It throws only when neither does.
    /// </summary>
    private static void EnsureHasCompleteEntitiesSite(SiteInfo left, SiteInfo right) {
        if (
            left.Capabilities.HasFlag(DataCapabilities.COMPLETE_ENTITIES)
            || right.Capabilities.HasFlag(DataCapabilities.COMPLETE_ENTITIES)
        )
        { }
        else {
            // Thrown at construction, so an invalid option set is never created.
            throw new ArgumentException(
                $"At least one site has to have {DataCapabilities.COMPLETE_ENTITIES} data capability to act as a reliable source"
            );
        }
    }

    /// <inheritdoc/>
    public override string ToString() => $"{Left}, {Right}, {Strategies.GetType().Name}, {ConflictResolution} conflict resolution";
}
