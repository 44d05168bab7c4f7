namespace SpreaderToolbox.Synchronization.Entities;

/// <summary>
/// What a <see cref="IRevisionInfoPostprocessor"/> made of a revision.
/// </summary>
public enum PostprocessingOutcome : byte
{
    /// <summary>The revision is final.</summary>
    PROCESSED = 0,
    /// <summary>The postprocessor changed a site, so the versions have to be determined again.</summary>
    REEVALUATE = 1,
}
