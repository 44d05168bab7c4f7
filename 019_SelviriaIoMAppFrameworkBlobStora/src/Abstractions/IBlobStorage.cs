using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.BlobStorage
{
    /// <summary>
    /// Stores named binary entries; "oldest" means the entry last modified longest ago.
    /// </summary>
    public interface IBlobStorage
    {
        Task<IPersistedBlob> Persist(IBlob blob);

        /// <exception cref="InvalidOperationException">The blob does not belong to this storage.</exception>
        Task<IBlob> Remove(IPersistedBlob blob);

        /// <summary>
        /// Removes every entry and tells which were removed.
        /// </summary>
        Task<IEnumerable<IBlobInfo>> Purge();

        /// <returns>Null if the storage is empty.</returns>
        Task<IBlobInfo> GetOldestEntryInfo();

        /// <returns>Null if the storage is empty.</returns>
        Task<IPersistedBlob> GetOldestEntry();

        IAsyncEnumerable<IBlobInfo> GetAllEntryInfos();

        /// <exception cref="EntryNotFoundException">No entry matches the info.</exception>
        Task<IPersistedBlob> Fetch(IBlobInfo info);
    }

    public interface IBlob
    {
        IBlobInfo Meta { get; }

        ReadOnlyMemory<byte> Contents { get; }
    }

    /// <summary>
    /// A blob that is kept in a storage and can be removed from it.
    /// </summary>
    public interface IPersistedBlob : IBlob
    {
        Task<IBlob> Remove();
    }

    public interface IBlobInfo
    {
        string Name { get; }

        DateTimeOffset LastModifiedAt { get; }

        uint Size { get; }
    }
}
