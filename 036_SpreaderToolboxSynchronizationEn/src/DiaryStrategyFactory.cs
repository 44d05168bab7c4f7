/*
 * Chooses the synchronization strategy for moving one diary between two sites and builds it from
 * the services the factory received at construction. The caller names the entity, a source site
 * and a target site. Create then returns an empty list, or a one-element list holding a new
 * strategy bound to that entity id, or it throws. Each strategy class takes only the subset of the
 * held services it needs, so adding a direction means extending the switch and, if needed, the
 * constructor.
 */
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.ProductDatabase;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.API;
using SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase;
using SpreaderToolbox.Synchronization.Entities.Diaries.SelmeRoApi;
using SpreaderToolbox.Synchronization.Entities.Strategies;
using SpreaderToolbox.MQTT;
using SpreaderToolbox.ProductDatabase;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.Synchronization;

namespace SpreaderToolbox.Synchronization.Entities.Diaries;

public sealed class DiaryStrategyFactory : IStrategyFactory
{
    /// <summary>
    /// These services are only handed on to the strategies. The factory never uses any of them
    /// itself and checks none of them for null.
    /// </summary>
    private readonly IApiFactory apiFactory;
    private readonly IEntityRepository<Diary> repository;
    private readonly IProductDatabaseService productDatabaseService;
    private readonly ProductPropertyMapping productPropertyMapping;
    private readonly DefaultServer server;
    private readonly IDiaryIndex diaryIndex;
    private readonly DiarySynchronizationOptions options;
    private readonly IMqttConnectionService mqttConnectionService;
    private readonly IHistoryElementFactory historyElementFactory;
    private readonly IActiveDiaryRepository activeDiaryRepository;
    private readonly ILoggerFactory loggerFactory;

    public DiaryStrategyFactory(IEntityRepository<Diary> repository, IApiFactory apiFactory,
        IProductDatabaseService productDatabaseService, ProductPropertyMapping productPropertyMapping,
        DefaultServer server, IDiaryIndex diaryIndex,
        DiarySynchronizationOptions options, IMqttConnectionService mqttConnectionService,
        IHistoryElementFactory historyElementFactory, IActiveDiaryRepository activeDiaryRepository,
        ILoggerFactory loggerFactory)
    {
        this.repository = repository;
        this.apiFactory = apiFactory;
        this.productDatabaseService = productDatabaseService;
        this.productPropertyMapping = productPropertyMapping;
        this.server = server;
        this.diaryIndex = diaryIndex;
        this.options = options;
        this.mqttConnectionService = mqttConnectionService;
        this.historyElementFactory = historyElementFactory;
        this.activeDiaryRepository = activeDiaryRepository;
        this.loggerFactory = loggerFactory;
    }

    /// <summary>
    /// Only the four directions to or from Local are handled. Any other pair, such as SelmeRoApi
    /// to ProductDatabase, throws MissingStrategiesException.
    /// </summary>
    public IReadOnlyList<ISynchronization> Create(EntityId entityId,
        EntitySite fromSite, EntitySite toSite)
    {
        // When the source and target are the same there is nothing to copy, so the empty array is
        // returned before the switch. For example, Local to Local yields zero strategies rather
        // than an exception.
        if (fromSite == toSite) return Array.Empty<ISynchronization>();

        // Each arm matches the target by pattern and the source by its when guard, so
        // (ProductDatabase, Local) falls to the second arm. A new array and a new strategy are
        // built on every call, so callers never share instances.
        return (fromSite, toSite) switch
        {
            (_, EntitySite.Local) when fromSite == EntitySite.SelmeRoApi =>
                new ISynchronization[]
                {
                    new SelmeRoApiToLocalSynchronization(apiFactory, repository, entityId, loggerFactory)
                },
            (_, EntitySite.Local) when fromSite == EntitySite.ProductDatabase =>
                new ISynchronization[]
                {
                    new ProductDatabaseToLocalSynchronization(productDatabaseService, diaryIndex, repository, entityId,
                        historyElementFactory, loggerFactory)
                },
            (_, EntitySite.SelmeRoApi) when fromSite == EntitySite.Local =>
                new ISynchronization[]
                {
                    new LocalToSelmeRoApiSynchronization(apiFactory, repository, entityId, mqttConnectionService,
                        activeDiaryRepository, loggerFactory)
                },
            (_, EntitySite.ProductDatabase) when fromSite == EntitySite.Local =>
                new ISynchronization[]
                {
                    new LocalToProductDatabaseSynchronization(productDatabaseService, productPropertyMapping, server,
                        diaryIndex, repository, options, entityId, loggerFactory)
                },
            _ => throw new MissingStrategiesException()
        };
    }
}
