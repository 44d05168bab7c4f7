/*
 * Describes one synchronized batch: objects to create, objects to update, and string ids to
 * delete.
 */
using System.Collections.Generic;

#nullable enable

namespace SpreaderToolbox.Synchronization.Dtos
{
    public interface ICrudSyncDto<out T> where T : class
    {
        IReadOnlyList<T> ObjectsToCreate { get; }
        IReadOnlyList<T> ObjectsToUpdate { get; }
        IReadOnlyList<string> IdsToDelete { get; }
    }
}
