using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.Synchronization.Entities;

/// <summary>
/// Looks at a freshly resolved revision and may adjust it or ask for it to be resolved again.
/// </summary>
public interface IRevisionInfoPostprocessor
{
    Task<PostprocessedRevisionInfo> Process(RevisionInfo info, CancellationToken cancellationToken);
}
