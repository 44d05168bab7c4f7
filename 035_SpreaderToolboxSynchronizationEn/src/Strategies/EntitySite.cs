namespace SpreaderToolbox.Synchronization.Entities.Strategies;

/// <summary>
/// The three sites an entity is compared across. The generic strategy speaks of left, local and
/// right; the diary synchronization names them after what they are, so each pair shares one value.
/// </summary>
public enum EntitySite : byte
{
    LEFT = 0,
    LOCAL = 1,
    RIGHT = 2,

    /// <summary>The backend, on the left.</summary>
    SelmeRoApi = LEFT,
    Local = LOCAL,
    /// <summary>The spreader's product database, on the right.</summary>
    ProductDatabase = RIGHT,
}
