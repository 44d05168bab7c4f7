namespace SpreaderToolbox.Synchronization.Entities;

/// <summary>
/// How <see cref="RevisionInfo.ToString(RevisionInfoFormat)"/> writes a revision.
/// </summary>
public enum RevisionInfoFormat : byte
{
    /// <summary>Type, id and the three versions.</summary>
    FULL = 0,
    /// <summary>The three versions only.</summary>
    COMPACT = 1,
}
