using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.Synchronization.Entities;

/// <summary>
/// The locally stored entities of one type, by id.
/// </summary>
public interface IEntityRepository<T>
{
    /// <summary>
    /// Null when no entity with the id is stored.
    /// </summary>
    Task<T?> GetById(EntityId id);

    /// <summary>
    /// Stores the entity under the id, replacing a stored one.
    /// </summary>
    Task Persist(EntityId id, T entity);

    /// <summary>
    /// The stored entities that belong to the machine.
    /// </summary>
    Task<IReadOnlyList<T>> ForMachine(MachineNumber machineNumber, CancellationToken cancellationToken = default);
}
