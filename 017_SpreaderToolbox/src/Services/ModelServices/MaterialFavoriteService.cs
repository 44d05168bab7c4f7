/*
 * Wraps the favorites repository for material favorites, passing every call straight through
 * except the two save calls. Saving and editing both call AddOrUpdateFavorite, and both catch any
 * exception and log only its message, so callers never see a failed save. The read and delete
 * methods return the repository tasks unchanged, so their errors still reach the caller. Filtering
 * by machine type keeps only those favorites whose filter element lists that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.Core.Services.Favorites;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;

namespace SpreaderToolbox.Services.ModelServices
{
    public class MaterialFavoriteService : IMaterialFavoriteService
    {
        private readonly IFavoritesRepository _favoritesRepository;
        private readonly ILogger logger;

        public MaterialFavoriteService(IFavoritesRepository favoritesRepository, ILoggerFactory loggerFactory)
        {
            _favoritesRepository = favoritesRepository;
            logger = loggerFactory.CreateLogger<MaterialFavoriteService>(this);
        }

        public async Task SaveMaterialFavorite(MaterialFavorite materialFavorite)
        {
            try
            {
                // Whether the favorite is added or replaced is decided by the repository, not
                // here.
                await _favoritesRepository.AddOrUpdateFavorite(materialFavorite);
            }
            catch (Exception e)
            {
                // Only the message is logged and the exception is swallowed, so the stack trace is
                // lost and the caller continues as if the save worked.
                logger.LogError(e.Message);
            }
        }

        public async Task EditMaterialFavorite(MaterialFavorite materialFavorite)
        {
            try
            {
                await _favoritesRepository.AddOrUpdateFavorite(materialFavorite);
            }
            catch (Exception e)
            {
                logger.LogError(e.Message);
            }
        }

        public Task<IList<MaterialFavorite>> GetAllMaterialFavorites()
        {
            return _favoritesRepository.GetAllFavorites();
        }

        public Task<IList<MaterialFavorite>> GetAllMaterialFavoritesByMachineType(string machineType)
        {
            return _favoritesRepository.GetAllFavorites(x => x.appFilterElement.machineTypes.Contains(machineType));
        }

        public async Task<bool> CheckForFavoritesByType(string machineType)
        {
            // Loads the whole filtered list only to test whether it has any entries.
            var favoriteList = await _favoritesRepository.GetAllFavorites(x => x.appFilterElement.machineTypes.Contains(machineType));
            return favoriteList.Any();
        }

        public Task RemoveMaterialFavoriteById(string id)
        {
            return _favoritesRepository.DeleteFavorite(id);
        }

        public Task RemoveAll()
        {
            return _favoritesRepository.DeleteAll();
        }
    }
}
