using System;

namespace SpreaderToolbox.Synchronization.Entities.Strategies;

/// <summary>
/// What a site holds of an entity. Ordered, so that among equal versions the complete site wins.
/// </summary>
[Flags]
public enum DataCapabilities : byte
{
    /// <summary>Only part of each entity, e.g. what fits into the spreader's product database.</summary>
    REDUCED_ENTITIES = 1,
    /// <summary>Whole entities, a reliable source to restore a reduced site from.</summary>
    COMPLETE_ENTITIES = 2,
}
