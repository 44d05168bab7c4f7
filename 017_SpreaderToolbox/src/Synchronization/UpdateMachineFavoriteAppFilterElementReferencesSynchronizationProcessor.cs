using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Core.Extensions;
using SpreaderToolbox.Core.Services.Favorites;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Dtos;
using SpreaderToolbox.Synchronization.Processing;

namespace SpreaderToolbox.Synchronization
{
    /// <summary>
    /// After a machine profile's fertiliser database has been replaced, the favourites take the new
    /// version of their fertiliser (keeping the user's own name for it). EasyMix favourites keep
    /// their blend.
    /// </summary>
    public sealed class UpdateMachineFavoriteAppFilterElementReferencesSynchronizationProcessor : IProcessor<AppFilterElementSynchronizationPackage>
    {
        private readonly IDatabaseRegistry databaseRegistry;
        private readonly IFavoritesRepository favoritesRepository;

        public UpdateMachineFavoriteAppFilterElementReferencesSynchronizationProcessor(IDatabaseRegistry databaseRegistry, IFavoritesRepository favoritesRepository)
        {
            this.databaseRegistry = databaseRegistry;
            this.favoritesRepository = favoritesRepository;
        }

        public async Task Process(AppFilterElementSynchronizationPackage item)
        {
            // No collection for the package's identifier means no database was replaced, so no
            // favourite is touched.
            var elements = databaseRegistry.GetOrOpenCollection<AppFilterElement>(item.AppFilterElementIdentifier);
            if (elements is null)
            {
                return;
            }

            foreach (var favorite in await favoritesRepository.GetAllFavorites().ConfigureAwait(false))
            {
                var id = favorite.appFilterElement?.id;
                // Favourites without a fertiliser, and EasyMix favourites, keep what they have.
                if (id is null || favorite.IsEasyMix())
                {
                    continue;
                }

                // A fertiliser missing from the new database leaves the favourite's old one in
                // place.
                var current = await elements.FindOneAsync(element => element.id == id).ConfigureAwait(false);
                if (current is null)
                {
                    continue;
                }

                // The user's name is copied onto the fresh element before it replaces the old one;
                // otherwise it would be lost.
                current.customname = favorite.appFilterElement.customname;
                favorite.appFilterElement = current;
                // Each updated favourite is saved on its own.
                await favoritesRepository.AddOrUpdateFavorite(favorite).ConfigureAwait(false);
            }
        }
    }
}
