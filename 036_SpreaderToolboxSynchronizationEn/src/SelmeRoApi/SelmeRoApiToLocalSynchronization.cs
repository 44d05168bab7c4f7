/*
 * Downloads one diary from the SelmeRo backend and persists it locally under the entity id given
 * at construction. If the backend returns no diary, nothing is persisted.
 */
using Microsoft.Extensions.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Definitions;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.SelmeRoApi;

internal sealed class SelmeRoApiToLocalSynchronization : ISynchronization
{
    private readonly IEntityRepository<Diary> repository;
    private readonly EntityId entityId;
    private readonly ILogger logger;
    private readonly ISelmeRoApi api;

    public SelmeRoApiToLocalSynchronization(IApiFactory apiFactory, IEntityRepository<Diary> repository,
        EntityId entityId, ILoggerFactory loggerFactory)
    {
        this.repository = repository;
        this.entityId = entityId;
        logger = loggerFactory.CreateLogger("Sync");
        api = apiFactory.Create<ISelmeRoApi>();
    }

    public async Task Perform(IMutableContext context, CancellationToken cancellationToken = default)
    {
        // EntityId.None returns before a progress reporter is created or a request is sent.
        if (entityId == EntityId.None) return;
        var progress = context.CreatePartialProgressReporter();

        var entity = await api.GetDiary((string)entityId, true, cancellationToken)
            .ConfigureAwait(false);
        // A null body ends the step after a debug log, and the local copy is left as it was.
        if (entity == null)
        {
            logger.LogDebug("could not load entity from remote");
            return;
        }

        // Half progress marks the completed download, and the persist step follows.
        progress.Report(PercentProgress.Half);
        await repository.Persist(entityId, entity)
            .ConfigureAwait(false);
    }

    public override string ToString() => "SelmeRoApi → Local";
}
