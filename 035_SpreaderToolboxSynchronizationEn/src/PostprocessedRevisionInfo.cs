using System.Diagnostics.CodeAnalysis;

namespace SpreaderToolbox.Synchronization.Entities
{
    /// <summary>
    /// Information about a revision and the outcome of its postprocessing
    /// </summary>
    /// <param name="Info">The revision information</param>
    /// <param name="Outcome">The postprocessing outcome</param>
    [ExcludeFromCodeCoverage]
    public readonly record struct PostprocessedRevisionInfo(RevisionInfo Info, PostprocessingOutcome Outcome);
}
