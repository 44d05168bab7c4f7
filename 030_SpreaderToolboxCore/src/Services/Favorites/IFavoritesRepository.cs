namespace SpreaderToolbox.Core.Services.Favorites
{
    using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    /// <summary>
    /// The user's material favourites.
    /// </summary>
    public interface IFavoritesRepository
    {
        Task<IList<MaterialFavorite>> GetAllFavorites();

        /// <summary>
        /// Only the favourites the expression matches.
        /// </summary>
        Task<IList<MaterialFavorite>> GetAllFavorites(Expression<Func<MaterialFavorite, bool>> lambda);

        /// <summary>
        /// The first favourite that matches, or null.
        /// </summary>
        Task<MaterialFavorite> GetFavorite(Expression<Func<MaterialFavorite, bool>> lambda);

        /// <summary>
        /// Updates the favourite if present, otherwise adds it.
        /// </summary>
        Task AddOrUpdateFavorite(MaterialFavorite materialFavorite);

        Task DeleteFavorite(string id);

        /// <summary>
        /// Removes every favourite in the repository.
        /// </summary>
        Task DeleteAll();
    }
}
