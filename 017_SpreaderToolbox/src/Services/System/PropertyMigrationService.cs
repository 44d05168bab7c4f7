/*
 * One-time cleanup that deletes all material favorites the first time it runs, then stores a flag
 * so later calls skip it.
 */
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using System.Threading.Tasks;

namespace SpreaderToolbox.Services.System
{
    public class PropertyMigrationService
   
    {
        public static async Task CleanUpCorruptedMaterialFavorites(IMaterialFavoriteService materialFavoriteService, IPropertyService propertyService)
		{
            if (!propertyService.LoadBoolValue("broken_mf"))
			{
                await materialFavoriteService.RemoveAll();
                // The flag is stored only after RemoveAll completes, so a failed removal is
                // retried on the next call.
                await propertyService.StoreBoolValue("broken_mf", true);
			}
           
        }
    }
}
