using System.Collections.Generic;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;

namespace SpreaderToolbox.DependencyServices.ModelServiceInterfaces
{
    /// <summary>
    /// Service for all kind of material favorite calculations.
    /// </summary>
    public interface IMaterialFavoriteService
    {
        /// <summary>
        /// Save a material favorite.
        /// </summary>
        /// <param name="materialFavorite">The saved favorite.</param>
        Task SaveMaterialFavorite(MaterialFavorite materialFavorite);

        /// <summary>
        /// Edit a material favorite.
        /// </summary>
        /// <param name="materialFavorite">The saved favorite.</param>
        Task EditMaterialFavorite(MaterialFavorite materialFavorite);

        /// <summary>
        /// Gets all material favorites.
        /// </summary>
        /// <returns>A list of all saved material favorites.</returns>
        Task<IList<MaterialFavorite>> GetAllMaterialFavorites();

        /// <summary>
        /// Gets all material favorites for a machine type.
        /// </summary>
        /// <param name="machineType">The machine type.</param>
        /// <returns>A list of all saved material favorites.</returns>
        Task<IList<MaterialFavorite>> GetAllMaterialFavoritesByMachineType(string machineType);

        /// <summary>
        /// Check for material favorite corresponding to machine type.
        /// </summary>
        /// <param name="machineType">The machine type.</param>
        /// <returns>Is material favorite available?.</returns>
        Task<bool> CheckForFavoritesByType(string machineType);

        /// <summary>
        /// Remove material favorite by id from database.
        /// </summary>
        /// <param name="id">Material favorite id.</param>
        Task RemoveMaterialFavoriteById(string id);

        /// <summary>
        /// Removes all material favorite.
        /// </summary>
        Task RemoveAll();
    }
}
