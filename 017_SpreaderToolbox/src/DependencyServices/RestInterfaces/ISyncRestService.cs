/*
 * Declares the asynchronous sync calls: app data update request and delivery, customer data by key
 * info, and share key validity checks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Common.AppDataSync;
using Selviria.SelmeRo.CommonTypes.Public.Common.ShareKeyData;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Sync;

namespace SpreaderToolbox.DependencyServices.RestInterfaces
{
    public interface ISyncRestService
    {
        public Task<AppDataUpdateDeliveryPayload> SynchronizeFromData(
            AppDataUpdateRequestPayload request
        );

        /// <summary>
        /// The result pairs a KeyDto with its KeySyncPackage in one KeyValuePair.
        /// </summary>
        public Task<KeyValuePair<KeyDto, KeySyncPackage>> SynchronizeFromCustomerData(
            KeyInfo keyInfo
        );

        public Task<List<string>> CheckValidityOfShareKey(List<KeyDto> keyDtos);
    }
}
