/*
 * Stores material favorites in a LiteDB collection of the database that the registry opens for
 * ContentGroup.Basic, fetching that collection again on every call so no collection handle is kept
 * between operations.
 */
namespace SpreaderToolbox.Core.Services.Favorites
{
    using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
    using LiteDB.Async;
    using SpreaderToolbox.Synchronization.Data;
    using SpreaderToolbox.Synchronization.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    public class FavoritesRepository : IFavoritesRepository
    {
        private readonly IDatabaseRegistry _databaseRegistry;

        public FavoritesRepository(IDatabaseRegistry databaseRegistry)
        {
            _databaseRegistry = databaseRegistry;
        }

        public async Task<IList<MaterialFavorite>> GetAllFavorites()
        {
            var favorites = await GetCollection().FindAllAsync();
            // A null result becomes an empty list, so callers always receive a list.
            return favorites?.ToList() ?? new List<MaterialFavorite>();
        }

        public async Task<IList<MaterialFavorite>> GetAllFavorites(Expression<Func<MaterialFavorite, bool>> lambda)
        {
            var allFavorites = await GetAllFavorites();
            // Unlike GetFavorite, this filter is compiled and run in memory after loading every
            // favorite, so any predicate works but the whole collection is read each time.
            return allFavorites.Where(lambda.Compile()).ToList();
        }

        public async Task<MaterialFavorite> GetFavorite(Expression<Func<MaterialFavorite, bool>> lambda)
        {
            return await GetCollection().FindOneAsync(lambda);
        }

        public Task AddOrUpdateFavorite(MaterialFavorite materialFavorite)
        {
            // Upsert inserts the favorite or replaces the stored one with the same id.
            return GetCollection().UpsertAsync(materialFavorite);
        }

        public Task DeleteFavorite(string id)
        {
            return GetCollection().DeleteAsync(id);
        }

        public Task DeleteAll()
        {
            return GetCollection().DeleteAllAsync();
        }

        private ILiteCollectionAsync<MaterialFavorite> GetCollection()
        {
            return _databaseRegistry.GetOrOpen(ContentGroup.Basic).GetCollection<MaterialFavorite>();
        }
    }
}
