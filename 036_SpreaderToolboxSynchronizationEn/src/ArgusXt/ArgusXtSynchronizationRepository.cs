/*
 * Keeps records that pair an ArgusXtValues id with its diary id and a creation time, in the Basic
 * content group's LiteDB collection, which is fetched from the registry on every call. StoreFor
 * copies both ids from an ArgusXtValues into a new record and passes it to Store. Store stamps the
 * current UTC time and upserts the record. Remove deletes records by the same id, and the two Load
 * overloads return either all records or only those of one diary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.ArgusXt;
using LiteDB.Async;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ArgusXt;

public sealed class ArgusXtSynchronizationRepository : IArgusXtSynchronizationRepository
{
    private readonly IDatabaseRegistry databaseRegistry;

    public ArgusXtSynchronizationRepository(IDatabaseRegistry databaseRegistry)
        => this.databaseRegistry = databaseRegistry;


    private ILiteCollectionAsync<ArgusXtSynchronizationInfo> GetCollection()
        => databaseRegistry.GetOrOpenCollection<ArgusXtSynchronizationInfo>(
            ContentGroup.Basic);

    public async Task<ArgusXtSynchronizationInfo> Store(ArgusXtSynchronizationInfo info)
    {
        var collection = GetCollection();

        // The id is the key the upsert matches on, so a null, empty or whitespace id throws before
        // anything is written.
        if (string.IsNullOrWhiteSpace(info.Id))
        {
            throw new InvalidOperationException("you have to provide the id for the element");
        }

        // CreatedAt is overwritten on every store, so upserting an existing id replaces its
        // earlier timestamp; the caller's object is changed and returned.
        info.CreatedAt = DateTimeOffset.UtcNow;
        
        await collection.UpsertAsync(info)
                        .ConfigureAwait(false);
        return info;
    }


    /// <summary>
    /// A blank argusXtValues.id makes Store throw, so the values need an id first, such as the one
    /// ArgusXtValuesRepository.Store generates.
    /// </summary>
    public async Task<ArgusXtSynchronizationInfo> StoreFor(ArgusXtValues argusXtValues)
    {
        var newItem = new ArgusXtSynchronizationInfo
        {
            Id = argusXtValues.id,
            DiaryId = argusXtValues.diaryId
        };
        return await Store(newItem)
                  .ConfigureAwait(false);
    }

    public async Task Remove(ArgusXtValues argusXtValues)
    {
        if (string.IsNullOrWhiteSpace(argusXtValues.id))
        {
            throw new InvalidOperationException("id has to be set");
        }
    
        var collection = GetCollection();
        // Deletes every record whose Id equals the values' id; when none match, nothing is removed
        // and no error is raised.
        await collection.DeleteManyAsync(item => item.Id == argusXtValues.id)
                        .ConfigureAwait(false);
    }

    public async Task<IReadOnlyList<ArgusXtSynchronizationInfo>> Load()
    {
        var collection = GetCollection();
        var items = await collection.FindAllAsync()
                                    .ConfigureAwait(false);
        // A null query result becomes an empty list, so callers never receive null.
        return items?.ToList() ?? new List<ArgusXtSynchronizationInfo>();
    }

    public async Task<IReadOnlyList<ArgusXtSynchronizationInfo>> Load(string diaryId)
    {
        var collection = GetCollection();
        // Skip 0 with limit int.MaxValue returns every match for the diary; an unknown diaryId
        // yields an empty list.
        var items = await collection.FindAsync(element => element.DiaryId == diaryId, 0, int.MaxValue)
                                    .ConfigureAwait(false);
        return items?.ToList() ?? new List<ArgusXtSynchronizationInfo>();
    }
}
