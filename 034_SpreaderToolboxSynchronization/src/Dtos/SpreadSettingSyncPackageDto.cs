/*
 * Carries one synchronization batch of spread settings: objects to create, objects to update and
 * ids to delete, serialized with Newtonsoft.Json. The JSON names of the first two lists are
 * singular, "objectToCreate" and "objectToUpdate", unlike the property names.
 */
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Newtonsoft.Json;

namespace SpreaderToolbox.Synchronization.Dtos
{
    public sealed class SpreadSettingSyncPackageDto : ICrudSyncDto<SpreadSetting>
    {
        public SpreadSettingSyncPackageDto(IReadOnlyList<SpreadSetting> objectsToCreate, IReadOnlyList<SpreadSetting> objectsToUpdate, IReadOnlyList<string> idsToDelete) {
            ObjectsToCreate = objectsToCreate;
            ObjectsToUpdate = objectsToUpdate;
            IdsToDelete = idsToDelete;
        }
        
        [JsonProperty("objectToCreate")]
        public IReadOnlyList<SpreadSetting> ObjectsToCreate { get; }
        
        [JsonProperty("objectToUpdate")]
        public IReadOnlyList<SpreadSetting> ObjectsToUpdate { get; }
        
        [JsonProperty("idsToDelete")]
        public IReadOnlyList<string> IdsToDelete { get; }
    }
}
