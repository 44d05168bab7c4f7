using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.Synchronization.Entities;

/// <summary>
/// Finds the versions of one entity on the left, local and right sites.
/// </summary>
public interface IRevisionInfoResolver
{
    Task<RevisionInfo> Resolve(EntityId id, CancellationToken cancellationToken = default);
}
