using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace SpreaderToolbox.Synchronization.Entities.Strategies;

/// <summary>
/// The default synchronization strategy.
/// </summary>
public sealed class DefaultSynchronizationStrategy(
    DefaultSynchronizationStrategyOptions options,
    ILoggerFactory logger
) : ISynchronizationStrategy {
    private readonly DefaultSynchronizationStrategyOptions options = options;
    private readonly ILoggerFactory logger = logger;

    /// <inheritdoc/>
    public ISynchronizationPlan Resolve(RevisionInfo info) {
        var steps = new List<ISynchronization>();

        var left = new SiteTuple(EntitySite.LEFT, info.LeftVersion, options.Left.Capabilities);
        // The local site counts as complete only when it already holds a version. Otherwise it is
        // treated as reduced.
        var localSite = new SiteTuple(
            EntitySite.LOCAL,
            info.LocalVersion,
            info.LocalVersion.IsSet
                ? DataCapabilities.COMPLETE_ENTITIES
                : DataCapabilities.REDUCED_ENTITIES
        );
        var right = new SiteTuple(
            EntitySite.RIGHT,
            info.RightVersion,
            options.Right.Capabilities
        );

        var sites = new List<SiteTuple> { left, localSite, right };

        var mergedLocally = false;

        // Sites with an unknown version cannot take part in the comparisons below.
        sites.RemoveAll(v => v.Version == EntityVersion.UNKNOWN);

        // Every transfer goes through the local site. So with one site or fewer left, or no local
        // site, the plan has no steps.
        if (sites.Count <= 1 || sites.All(s => s.Site != EntitySite.LOCAL)) {
            // We don't have to transfer anything.
            return new SynchronizationPlan(info, steps, logger);
        }

        // Find the highest revisions.
        var remoteSites = sites.Where(s => s.Site != EntitySite.LOCAL).ToList();

        // Max uses SiteTuple ordering: version first, then capabilities, then site, so ties are
        // broken by capability and then by site. If no remote site has complete entities, the
        // second value is null.
        var highestVersionSite = remoteSites.Max();
        var highestVersionCompleteEntitesSite = remoteSites
            .Where(s => s.HasCapability(DataCapabilities.COMPLETE_ENTITIES))
            .Max();

        if (
            IsConflictLocalLowestVersion(
                localSite,
                highestVersionSite,
                highestVersionCompleteEntitesSite
            )
        ) {
            // We have a conflict:
            // - A complete remote site holds a higher version than the local site
            // - Another remote site holds an even higher version

            switch (options.ConflictResolution) {
                case ConflictResolutionStrategy.MERGE_LOCALLY:
                    // Pull the complete data first. The transfer from the highest site, added
                    // further down, then lands on top of it, and that is the local merge.
                    AddTransferToLocalSteps(highestVersionCompleteEntitesSite);
                    // After a merge, every remote site is pushed the local result, even ones that
                    // are not older.
                    mergedLocally = true;
                    break;
                default:
                    throw new InvalidOperationException(
                        $"Can't resolve a conflict with unknown conflict resolution strategy {options.ConflictResolution}"
                    );
            }
        }

        // A reduced local site gets complete data before anything else, where it is available.
        if (!localSite.HasCapability(DataCapabilities.COMPLETE_ENTITIES)) {
            // if the highest version has complete entities, transfer them to the local site,
            // otherwise there is no use in performing a sync, because we will only end up propagating the odd entity

            if (highestVersionCompleteEntitesSite?.Version.IsSet ?? false) {
                AddTransferToLocalSteps(highestVersionCompleteEntitesSite);
            }
        }

        // localSite may already have been replaced by a fetched site, so this compares against the
        // version just pulled. This prevents a duplicate transfer from the same site.
        if (highestVersionSite.Version > localSite.Version) {
            // We need to get the newest ones from highest version site,
            // regardless of whether we are reduced
            AddTransferToLocalSteps(highestVersionSite);
        }

        // Determine which sites to update: All sites that have a lower version than
        // the current local one.
        var sitesToUpdate = remoteSites.Where(s => mergedLocally || s.Version < localSite.Version);

        // sitesToUpdate is lazy, so it reads localSite here, after all the transfers above have
        // changed it.
        foreach (var s in sitesToUpdate) {
            // Now, local contains the most recent version ready for the sites to transfer to.
            steps.AddRange(Create(info.Id, localSite.Site, s.Site));
        }

        return new SynchronizationPlan(info, steps, logger);

        bool IsConflictLocalLowestVersion(
            SiteTuple localSite,
            SiteTuple? highestVersionSite,
            SiteTuple? highestVersionCompleteEntitesSite
        ) {
            // The caller only reaches this after the guard above, so there is always at least one
            // remote site and highestVersionSite is never null here.
            if (!highestVersionSite!.Version.IsSet) {
                return false;
            }
            if (highestVersionCompleteEntitesSite is null || !highestVersionCompleteEntitesSite.Version.IsSet) {
                return false;
            }

            // Example: local 1, complete remote 2, reduced remote 3. This is a conflict, because
            // pulling only 3 would leave local without complete data.
            return highestVersionSite!.Version > highestVersionCompleteEntitesSite!.Version
                && highestVersionCompleteEntitesSite!.Version > localSite.Version;
        }

        void AddTransferToLocalSteps(SiteTuple fromSite) {
            steps.AddRange(Create(info.Id, fromSite.Site, localSite.Site));

            // Update local site's version, as we just fetched
            // the highest one from somewhere
            // We are just setting the tuple to be of local in general and specify the field to differ
            localSite = fromSite with { Site = EntitySite.LOCAL };
        }
    }

    private IReadOnlyList<ISynchronization> Create(EntityId entityId, EntitySite fromSite, EntitySite toSite) =>
        options.Strategies.Create(entityId, fromSite, toSite);

    private sealed record SiteTuple(EntitySite Site, EntityVersion Version, DataCapabilities Capabilities) : IComparable<SiteTuple> {
        public override string ToString() => $"{Site} {Version} ({Capabilities})";

        /// <summary>
        /// Checks if the Site has a specific Capability.
        /// </summary>
        /// <param name="capability">The capability to check.</param>
        /// <returns>true, if the site has the capability.</returns>
        public bool HasCapability(DataCapabilities capability) => Capabilities.HasFlag(capability);

        /// <inheritdoc/>
        public int CompareTo(SiteTuple? other) {
            // Ordering is version, then capabilities, then site. This gives Max a deterministic
            // winner when versions tie.
            var compare = Version.CompareTo(other!.Version);
            if (compare != 0) {
                return compare;
            }

            compare = Capabilities.CompareTo(other.Capabilities);
            if (compare != 0) {
                return compare;
            }

            return Site.CompareTo(other.Site);
        }

        public static bool operator <(SiteTuple left, SiteTuple right) => left.CompareTo(right) < 0;
        public static bool operator <=(SiteTuple left, SiteTuple right) => left.CompareTo(right) <= 0;
        public static bool operator >(SiteTuple left, SiteTuple right) => left.CompareTo(right) > 0;
        public static bool operator >=(SiteTuple left, SiteTuple right) => left.CompareTo(right) >= 0;
    }
}
