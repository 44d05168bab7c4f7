/*
 * Refit interface for the synchronization web API; Refit builds the HTTP client from these
 * attributes. Headers set on the interface apply to every call: Authorization Bearer and
 * api-version 2.0. Calls cover the update check, basic sync by language query, machine profile
 * sync, database download by filename, and the supported spread table countries.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;
using Refit;
using SpreaderToolbox.Synchronization.Dtos;

#nullable enable

namespace SpreaderToolbox.Synchronization.Remote
{
    [PublicAPI]
    [Headers("Authorization: Bearer", "api-version: 2.0")]
    public interface ISyncApi
    {
        [Post("/toolbox/api/update-check/check-for-sync-updates")]
        Task<UpdateCheckResponseDto> UpdateCheck([Body]UpdateCheckDto updateCheckDto, CancellationToken cancellationToken = default);

        [Get("/toolbox/api/basic-sync")]
        Task<BasicSyncResponseDto> BasicSync([Query]string language, CancellationToken cancellationToken = default);

        [Post("/toolbox/api/data-sync")]
        Task<MachineProfileResponseDto> MachineProfileSync([Body]MachineProfileDto machineProfileDto, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns the raw HttpResponseMessage, leaving the caller to read the downloaded content.
        /// </summary>
        [Get("/toolbox/api/data-sync/download-database")]
        Task<HttpResponseMessage> GetDatabase([Query] string filename, CancellationToken cancellationToken = default);

        [Post("/toolbox/api/app-sync/supported-countries")]
        Task<SpreadTableCountriesSyncResponseDto> SpreadTableCountriesSync([Body]System.Collections.Generic.IEnumerable<string> countries, CancellationToken cancellationToken = default);
	}
}
