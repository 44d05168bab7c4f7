/*
 * Looks up a diary's version on the SelmeRo backend and maps the answer to an EntityVersion. An
 * absent diary, whether signalled by None, a null body or HTTP 404, becomes MISSING. A diary with
 * no usable version becomes UNSPECIFIED_LOWEST, and other API errors become UNKNOWN instead of
 * failing the caller.
 */
using Selviria.IoM.AppFramework.Core;
using Microsoft.Extensions.Logging;
using Refit;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Definitions;
using SpreaderToolbox.ProductDatabase.Models;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.SelmeRoApi;

public sealed class SelmeRoApiEntityVersionSource : IEntityVersionSource
{
    private readonly ISelmeRoApi api;
    private readonly ILogger logger;

    public SelmeRoApiEntityVersionSource(IApiFactory apiFactory, ILoggerFactory logger)
    {
        api = apiFactory.Create<ISelmeRoApi>();
        this.logger = logger.CreateLogger("Sync");
    }

    public async Task<EntityVersion> Determine(EntityId id, CancellationToken cancellationToken = default)
    {
        // EntityId.None is answered without a network call.
        if (id == EntityId.None) return EntityVersion.MISSING;
        // The guard skips the trace call entirely when trace logging is off.
        if (logger.IsEnabled(LogLevel.Trace))
            logger.LogTrace("Resolving version of diary {id} on the backend…", id);

        try
        {
            var diary = await api.GetDiary((string)id, false, cancellationToken)
                .ConfigureAwait(false);
            if (diary == null)
            {
                logger.LogTrace("Diary {id} not found on the backend", id);
                return EntityVersion.MISSING;
            }

            // Zero and null are treated alike, so a diary with diaryVersion 0 is ranked lowest
            // rather than converted.
            if (diary.diaryVersion == 0)
            {
                logger.LogTrace("Diary {id} was found on the backend but has no version info (diaryVersion is zero)",
                    id);
                return EntityVersion.UNSPECIFIED_LOWEST;
            }

            if (diary.diaryVersion == null)
            {
                logger.LogTrace("Diary {id} was found on the backend but has no version info (diaryVersion is null)",
                    id);
                return EntityVersion.UNSPECIFIED_LOWEST;
            }

            var version = new DiaryVersion(diary.diaryVersion.Value).ToEntityVersion();
            logger.LogTrace("Version of diary {id} on the backend is {version}", id, version);
            return version;
        }
        catch (ApiException e)
        {
            // Only ApiException is caught. A 404 counts as missing, any other status is logged at
            // information level and reported as UNKNOWN, and other exception types propagate.
            if (e.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                logger.LogTrace("Diary {id} not found on the backend", id);
                return EntityVersion.MISSING;
            }

            logger.LogInformation("Error occured while determining version of diary {id} on the backend: {msg}",
                id, e.Message);
            return EntityVersion.UNKNOWN;
        }
    }
}
