using System.Threading;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.ProductDatabase.Models;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.Local;

/// <summary>
/// Determines the <see cref="EntityVersion"/> of the locally stored <see cref="Diary"/>.
/// </summary>
public sealed class LocalEntityVersionSource : IEntityVersionSource
{
    private readonly IEntityRepository<Diary> repository;
    private readonly ILogger logger;

    /// <summary>
    /// Creates a new version source that uses a <see cref="Diary"/> repository
    /// </summary>
    /// <remarks>
    /// If no matter source was added to a synchronization process, then
    /// everything that is currently stored locally will always be considered as up-to-date,
    /// which will mitigate all efforts to synchronize entities.
    /// </remarks>
    /// <param name="repository">the diary repository to query</param>
    public LocalEntityVersionSource(IEntityRepository<Diary> repository,
                                    ILoggerFactory logger)
    {
        this.repository = repository;
        this.logger = logger.CreateLogger("Sync");
    }

    /// <inheritdoc />
    public async Task<EntityVersion> Determine(EntityId id, CancellationToken cancellationToken = default)
    {
        // EntityId.None never reaches the repository and counts as missing.
        if (id == EntityId.None)
        {
            return EntityVersion.MISSING;
        }

        if (logger.IsEnabled(LogLevel.Trace))
        {
            logger.LogTrace("Resolving version of diary {id} locally…", id);
        }

        // The repository lookup does not take the cancellation token, so it cannot be cancelled
        // once started.
        var diary = await repository.GetById(id)
                                    .ConfigureAwait(false);

        if (diary is null)
        {
            logger.LogTrace("Diary {id} not found locally", id);

            return EntityVersion.MISSING;
        }

        // A version of zero is treated like a missing one. The diary is reported as MISSING, so it
        // counts as absent rather than as holding an old version.
        if (diary.diaryVersion == 0)
        {
            logger.LogTrace("Diary {id} was found locally but has no version info (diaryVersion is zero)", id);

            return EntityVersion.MISSING;
        }

        if (diary.diaryVersion is null)
        {
            logger.LogTrace("Diary {id} was found locally but has no version info (diaryVersion is null)", id);

            return EntityVersion.MISSING;
        }

        // Only a non-zero, non-null stored value reaches this conversion.
        var version = new DiaryVersion(diary.diaryVersion.Value).ToEntityVersion();

        logger.LogTrace("Version of diary {id} locally is {version}", id, version);

        return version;
    }
}
