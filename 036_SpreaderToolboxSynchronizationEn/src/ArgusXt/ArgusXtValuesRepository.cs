/*
 * Stores and reads ArgusXtValues in the Basic content group's LiteDB collection, which is opened
 * through the registry on each call. Store requires a diary id, gives entries without an id a new
 * ObjectId string, and then upserts them. The batch overload passes items through Store one after
 * another. Load returns all values of one diary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.ArgusXt;
using LiteDB.Async;
using MongoDB.Bson;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ArgusXt;

public class ArgusXtValuesRepository : IArgusXtValuesRepository
{
    private readonly IDatabaseRegistry databaseRegistry;

    public ArgusXtValuesRepository(IDatabaseRegistry databaseRegistry)
        => this.databaseRegistry = databaseRegistry;


    private ILiteCollectionAsync<ArgusXtValues> GetCollection()
        => databaseRegistry.GetOrOpenCollection<ArgusXtValues>(
            ContentGroup.Basic);

    public async Task<ArgusXtValues> Store(ArgusXtValues argusXtValues)
    {
        // This check runs before any id is assigned, so a value without a diary id is rejected
        // unchanged.
        if (string.IsNullOrWhiteSpace(argusXtValues.diaryId))
        {
            throw new InvalidOperationException("The diary id is null or empty!");
        }
        
        var collection = GetCollection();
        if (string.IsNullOrWhiteSpace(argusXtValues.id))
        {
            // The new id is written onto the caller's object, so the input and the returned
            // instance both carry it, and a later Store updates the same entry.
            argusXtValues.id = ObjectId.GenerateNewId()
                                       .ToString();
        }

        await collection.UpsertAsync(argusXtValues)
                        .ConfigureAwait(false);
        return argusXtValues;
    }

    public async Task Store(IEnumerable<ArgusXtValues> argusXtValues)
    {
        // Items are awaited one at a time; if one throws, earlier items stay stored and later ones
        // are not attempted.
        foreach (var argusXtValue in argusXtValues)
        {
            await Store(argusXtValue)
                .ConfigureAwait(false);
        }
    }

    public async Task<IReadOnlyList<ArgusXtValues>> Load(string diaryId)
    {
        var collection = GetCollection();
        var items = await collection.FindAsync(item => item.diaryId == diaryId, 0, int.MaxValue)
                                    .ConfigureAwait(false);
        return items?.ToList() ?? new List<ArgusXtValues>();
    }
}
