using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.Synchronization.Entities;

/// <summary>
/// Tells the version one site holds of an entity (MISSING when it holds none, UNKNOWN when it can't tell).
/// </summary>
public interface IEntityVersionSource
{
    Task<EntityVersion> Determine(EntityId id, CancellationToken cancellationToken = default);
}
