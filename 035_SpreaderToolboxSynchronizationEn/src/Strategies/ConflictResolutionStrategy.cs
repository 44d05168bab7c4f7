namespace SpreaderToolbox.Synchronization.Entities.Strategies;

/// <summary>
/// How a conflict between two newer remote versions is resolved.
/// </summary>
public enum ConflictResolutionStrategy : byte
{
    /// <summary>Pull the complete version, lay the highest one on top, then push the result everywhere.</summary>
    MERGE_LOCALLY = 0,
}
