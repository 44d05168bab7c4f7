/*
 * Declares how LiteDB databases keyed by Identifiable are kept: checking existence, opening or
 * reusing one, getting typed collections, creating from a stream, deleting, and enumerating known
 * identifiers via IIdentifiableDiscovery.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LiteDB.Async;
using SpreaderToolbox.Synchronization.Models;

#nullable enable

namespace SpreaderToolbox.Synchronization.Data
{
    public interface IDatabaseRegistry : IDisposable, IIdentifiableDiscovery
    {
        bool Exists(Identifiable identifier);
        /// <summary>
        /// The open calls and TryGet return nullable results, so callers must handle null.
        /// </summary>
        ILiteDatabaseAsync? GetOrOpen(Identifiable identifier);
        ILiteCollectionAsync<T>? GetOrOpenCollection<T>(Identifiable identifier);
        ILiteDatabaseAsync? TryGet(Identifiable identifier);
        Task CreateFromStream(Identifiable identifiable, Stream stream);
        void Delete(Identifiable identifier);
    }

    public interface IIdentifiableDiscovery
    {
        IEnumerable<Identifiable> GetAllIdentifiables();
    }
}
