using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.ProductDatabase;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.ProductDatabase;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Mappings;
using SpreaderToolbox.ProductDatabase.Models;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase;

// ReSharper disable once UseNameofExpressionForPartOfTheString
/// <summary>
/// Performs a machine generated diary transfer from the product database to the local repository.
/// </summary>
/// <remarks>
/// This synchronization performs no deltas because the server guarantees
/// that diaries that were created after the current diary had been synchronized
/// already will receive a <see cref="Diary.diaryVersion" /> that was unseen so far.
/// </remarks>
internal sealed class ProductDatabaseToLocalSynchronization : ISynchronization
{
    private readonly IProductDatabaseService productDatabaseService;
    private readonly IDiaryIndex diaryIndex;
    private readonly IEntityRepository<Diary> diaryRepository;
    private readonly EntityId entityId;
    private readonly IHistoryElementFactory historyElementFactory;
    private readonly ILogger logger;

    /// <summary>
    /// Creates a new transfer instance
    /// </summary>
    /// <param name="productDatabaseService">the product database service</param>
    /// <param name="diaryIndex">the diary index to lookup the product id</param>
    /// <param name="diaryRepository">the diary repository to store the result</param>
    /// <param name="entityId">the diary that shall additional data to</param>
    /// <param name="historyElementFactory">the history element factory to record that the diary was synchronized</param>
    public ProductDatabaseToLocalSynchronization(IProductDatabaseService productDatabaseService,
                                                 IDiaryIndex diaryIndex,
                                                 IEntityRepository<Diary> diaryRepository,
                                                 EntityId entityId,
                                                 IHistoryElementFactory historyElementFactory,
                                                 ILoggerFactory loggerFactory)
    {
        this.productDatabaseService = productDatabaseService;
        this.diaryIndex = diaryIndex;
        this.diaryRepository = diaryRepository;
        this.entityId = entityId;
        this.historyElementFactory = historyElementFactory;
        logger = loggerFactory.CreateLogger("Sync");
    }

    /// <inheritdoc />
    public async Task Perform(IMutableContext context, CancellationToken cancellationToken = default)
    {
        // Progress is reported through a partial reporter in steps of 0.2 up to 0.8; the final
        // step is left to the caller.
        var progress = context.CreatePartialProgressReporter();

        var diaryInfo = diaryIndex.InfoFor((string) entityId);

        // Without a known remote version there is no product id worth fetching, so the diary is
        // left untouched.
        if (diaryInfo.Version == EntityVersion.UNKNOWN)
        {
            logger.LogDebug("can't synchronize entity {id} from product database as the remote version is unknown", entityId);

            return;
        }

        // Defaults to an empty array so a missing option means every product property is mapped
        // and the application rate is loaded.
        var dontIncludeProperties = Array.Empty<ProductPropertyKey>();
        if (context.Options.TryGetValue("DONT_INCLUDE_PRODUCT_PROPERTIES", out var dontIncludePropertiesCollection))
        {
            // The option value must be an IEnumerable<ProductPropertyKey>; any other type throws
            // an InvalidCastException here.
            dontIncludeProperties = ((IEnumerable<ProductPropertyKey>) dontIncludePropertiesCollection).ToArray();
        }

        progress.Report(new PercentProgress(0.2f));
        // The product is fetched before the diary is loaded, so a diary that turns out to be
        // missing still costs one product database request.
        var product = await productDatabaseService.GetProduct(diaryInfo.ProductId, cancellationToken)
                                                  .ConfigureAwait(false);

        progress.Report(new PercentProgress(0.4f));
        var diary = await diaryRepository.GetById(entityId)
                                         .ConfigureAwait(false);

        progress.Report(new PercentProgress(0.6f));

        // A missing local diary ends the run quietly without persisting; this transfer never
        // creates diaries.
        if (diary is null)
        {
            logger.LogDebug("no diary found for entity id {id}", entityId);

            return;
        }

        // The new entry is built from the diary but only joins diary.mobileTestKitTests further
        // down, so the patch below still sees only the older entries.
        var historyElement = historyElementFactory.Create(diary, "setting");
        var mappingInput = new MappingInput(historyElement.SpreadSetting, diary);
        // The mapping writes into the history element's spread setting through mappingInput and
        // receives the exclusion list, so excluded keys are not mapped.
        ProductPropertyMapping.Map(mappingInput, product, dontIncludeProperties);

        // The application rate comes from a separate property request, so it is skipped on its own
        // when its key is excluded.
        if (!dontIncludeProperties.Contains(ProductPropertyKeys.MANUALSLIDERPOSITION_APPLICATIONRATE))
        {
            historyElement = await LoadAndWriteApplicationRate(historyElement, cancellationToken)
                                .ConfigureAwait(false);
        }

        // Only diaries whose version is UNSPECIFIED_HIGHEST get the timestamp zero patch and a
        // freshly generated diary version.
        if (diaryInfo.Version == EntityVersion.UNSPECIFIED_HIGHEST)
        {
            // This must run before the Add below: the patch looks up the newest existing entry,
            // and the new element would otherwise compare against itself.
            historyElement = ApplyTimestampZeroPatch(historyElement, diary, context.Options);
            diary.diaryVersion = (ulong) new DiaryVersion();
        }

        (diary.mobileTestKitTests ??= new List<HistoryElement>()).Add(historyElement);

        // Persisting is the last step, so a cancellation or failure earlier leaves the stored
        // diary unchanged.
        progress.Report(new PercentProgress(0.8f));
        await diaryRepository.Persist(entityId, diary)
                             .ConfigureAwait(false);
    }

    private async Task<HistoryElement> LoadAndWriteApplicationRate(HistoryElement historyElement,
                                                                   CancellationToken cancellationToken)
    {
        // The property is requested for the fixed id 96 rather than for diaryInfo.ProductId.
        var applicationRateProperty = await productDatabaseService.GetProductProperty(96,
            ProductPropertyKeys.MANUALSLIDERPOSITION_APPLICATIONRATE.Key,
            cancellationToken).ConfigureAwait(false);

        historyElement.SpreadSetting.manualSliderPosition ??= new ManualSliderPosition();
        // An empty property becomes a rate of 0. Otherwise its first four bytes are read in the
        // machine's byte order, so four bytes 10,0,0,0 on a little-endian device give 10. A value
        // shorter than four bytes throws an ArgumentException.
        historyElement.SpreadSetting.manualSliderPosition.applicationRate = applicationRateProperty.IsEmpty
                                                                                ? 0
                                                                                : BitConverter.ToInt32(applicationRateProperty
                                                                                   .ToArray());

        return historyElement;
    }

    private HistoryElement ApplyTimestampZeroPatch(HistoryElement historyElement, Diary diary, IDictionary<string, object> contextOptions)
    {
        // if this wouldn't be here, then the history element would take precedence once the diary is visited again.
        // we want to prevent this by patching the created at property

        // Generated diaries are all having a createdAt of [default]. This
        // causes Toolbox to set all properties from the history element again and again.
        // So we search the diary element which is older and copy all setting properties over into the
        // otherwise newly generated history element.
        // Because of this, we do not have to split up product database properties into multiple elements.
        if (diary.mobileTestKitTests is null)
        {
            return historyElement;
        }

        // The patch is on by default; only an explicit false under this option turns it off, and a
        // non-bool value throws an InvalidCastException.
        var applyTimestampZeroPatch = true;
        if (contextOptions.TryGetValue("apply_timestamp_zero_patch_key", out var arptzpUntyped))
        {
            applyTimestampZeroPatch = (bool) arptzpUntyped;
        }

        if (!applyTimestampZeroPatch)
        {
            logger.LogDebug("not applying timestamp zero patch because it is denied by the context options");

            return historyElement;
        }

        // Entries are sorted newest first, so the first one is the most recent entry by CreatedAt.
        var orderedByDescending = diary.mobileTestKitTests.OrderByDescending(item => item.CreatedAt)
                                       .ToList();
        var latestHistoryElement = orderedByDescending
           .FirstOrDefault(); // the newest history element is under the best circumstances, of the type "setting"

        // ReSharper disable once InvertIf
        if (logger.IsEnabled(LogLevel.Trace))
        {
            logger.LogTrace("history elements for diary {diaryId}", diary.id);

            foreach (var id in orderedByDescending)
            {
                logger.LogTrace("id: {id}; createdAt: {createdAt}; origin={origin}", id.id, id.CreatedAt, id.Origin);
            }
        }

        // An empty history list leaves nothing to copy from.
        if (latestHistoryElement is null)
        {
            logger.LogDebug(
                "not applying timestamp zero patch for history element because its the first one");

            return historyElement;
        }

        // ReSharper disable once LogicOperatorIssue
        if (latestHistoryElement.Origin != "trichter" && latestHistoryElement.Origin != "easycheck")
        {
            logger.LogDebug(
                "not applying timestamp zero patch for history element {id} because origin is {origin}",
                latestHistoryElement?.id,
                latestHistoryElement?.Origin);

            return historyElement;
        }

        logger.LogDebug(
            "applying timestamp zero patch for history element {id}",
            historyElement.id);

        // Only these five normalSpreading values are copied over. The rest of the mapped setting
        // stays as it is. A null normalSpreading on either element throws a
        // NullReferenceException.
        historyElement.SpreadSetting.normalSpreading.argusAngle =
            latestHistoryElement.SpreadSetting.normalSpreading.argusAngle;
        historyElement.SpreadSetting.normalSpreading.discSpeed =
            latestHistoryElement.SpreadSetting.normalSpreading.discSpeed;
        historyElement.SpreadSetting.normalSpreading.dropPoint =
            latestHistoryElement.SpreadSetting.normalSpreading.dropPoint;
        historyElement.SpreadSetting.normalSpreading.throwingAngleAdjustment =
            latestHistoryElement.SpreadSetting.normalSpreading.throwingAngleAdjustment;
        historyElement.SpreadSetting.normalSpreading.discSpeedAdjustment =
            latestHistoryElement.SpreadSetting.normalSpreading.discSpeedAdjustment;

        return historyElement;
    }

    /// <inheritdoc />
    public override string ToString()
        => "Local ← Machine";
}
