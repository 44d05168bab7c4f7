/*
 * Pushes ArgusXt values that are still marked as pending to the backend, and pulls newer values
 * from it, telling registered observers about each batch. Pending markers live in the
 * synchronization repository, keyed by value id and diary id. The values themselves live per diary
 * in the values repository. Sending walks the markers diary by diary, posts each matching value
 * and then drops its marker. Receiving derives a start date from the newest already-synchronized
 * local value, fetches from there, stores the result and notifies observers.
 */
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.ArgusXt;

using Microsoft.Extensions.Logging;

using SpreaderToolbox.API;
using SpreaderToolbox.API.Definitions;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ArgusXt;

public class ArgusXtValuesSynchronizationService : IArgusXtValuesSynchronizationService
{
    private readonly IArgusXtSynchronizationRepository argusXtSynchronizationRepository;
    private readonly IArgusXtValuesRepository argusXtValuesRepository;
    private readonly ISelmeRoApi selmeRoApi;
    private readonly ILogger<ArgusXtValuesSynchronizationService> logger;
    /// <summary>
    /// Observers are called together through Task.WhenAll after every batch; an observer added
    /// twice is called twice.
    /// </summary>
    private readonly List<IArgusXtValueSynchronizationObserver> observers = new();

    public ArgusXtValuesSynchronizationService(
        IApiFactory apiFactory,
        IArgusXtSynchronizationRepository argusXtSynchronizationRepository,
        IArgusXtValuesRepository argusXtValuesRepository,
        ILoggerFactory loggerFactory)
    {
        this.argusXtSynchronizationRepository = argusXtSynchronizationRepository;
        this.argusXtValuesRepository = argusXtValuesRepository;
        // The API client is created once here and reused for every send and fetch.
        selmeRoApi = apiFactory.Create<ISelmeRoApi>();
        logger = loggerFactory.CreateLogger<ArgusXtValuesSynchronizationService>(this);
    }
    
    public async Task SendItemsToBackend(CancellationToken cancellationToken)
    {
        // A cancellation stops the remaining diaries and is swallowed, so the caller sees a normal
        // completion; values already posted keep their markers removed.
        try
        {
            IReadOnlyList<ArgusXtSynchronizationInfo> nonSynchronizedItems = await argusXtSynchronizationRepository.Load().ConfigureAwait(false);
            // Markers for diaries A, A, B give two batches, so observers are notified twice.
            foreach (IGrouping<string, ArgusXtSynchronizationInfo> group in nonSynchronizedItems.GroupBy(item => item.DiaryId))
            {
                IReadOnlyList<ArgusXtValues> sentItems = await SendItemsToBackend(group.Key, group.ToList(), cancellationToken).ConfigureAwait(false);

                // sentItems is empty when no stored value matches a marker id, and observers are
                // still called with it.
                IEnumerable<Task> observerTasks = observers.Select(o => o.OnItemsSentToBackend(sentItems, cancellationToken));
                await Task.WhenAll(observerTasks).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    public async Task GetAndStoreItemsFromBackend(string diaryId, CancellationToken cancellationToken = default)
    {
        // Whitespace-only ids are rejected as well as null and empty ones.
        if (string.IsNullOrWhiteSpace(diaryId))
        {
            throw new ArgumentException("null or empty is not allowed", nameof(diaryId));
        }
        
        try
        {
            await GetItemsFromBackend(diaryId, cancellationToken).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
        }
    }

    private async Task<IReadOnlyList<ArgusXtValues>> SendItemsToBackend(string diaryId, IReadOnlyList<ArgusXtSynchronizationInfo> nonSynchronizedItems, CancellationToken cancellationToken)
    {
        if (nonSynchronizedItems.Count == 0)
        {
            logger.LogDebug("there are no ArgusXT values to send to the backend for diary {diaryId}", diaryId);
            return Array.Empty<ArgusXtValues>();
        }

        // A set gives fast id lookups; duplicate marker ids collapse into one.
        HashSet<string> idsToSynchronize = nonSynchronizedItems.Select(i => i.Id).ToHashSet();
        IReadOnlyList<ArgusXtValues> storedValues = await argusXtValuesRepository.Load(diaryId).ConfigureAwait(false);
        IReadOnlyList<ArgusXtValues> argusXtValues = storedValues;
        // Only values both stored and marked are sent; a marker whose value is not in the store
        // stays in place.
        List<ArgusXtValues> itemsToSend = argusXtValues.Where(item => idsToSynchronize.Contains(item.id!)).ToList();
        logger.LogDebug("sending {count} ArgusXT values for diaryId {diaryId} to the backend", idsToSynchronize.Count, diaryId);

        // Each value is posted before its marker is removed, so a failed post leaves the marker
        // for the next run.
        foreach (ArgusXtValues itemToSend in itemsToSend)
        {
            await selmeRoApi.PostArgusXtValue(itemToSend, cancellationToken).ConfigureAwait(false);
            await argusXtSynchronizationRepository.Remove(itemToSend).ConfigureAwait(false);
        }

        return itemsToSend;
    }
    
    private async Task GetItemsFromBackend(string diaryId, CancellationToken cancellationToken)
    {
        DateTimeOffset lastSynchronizedAt = await LastSynchronizationAt(diaryId).ConfigureAwait(false);
        logger.LogDebug("loading ArgusXT values for diary {diaryId} from the backend with start date={from}", diaryId, lastSynchronizedAt);
        // A null response from the API is treated as an empty list.
        List<ArgusXtValues> newItems = (await selmeRoApi.GetArgusXtValues(diaryId, lastSynchronizedAt, cancellationToken).ConfigureAwait(false))?.ToList() ?? new();
        
        logger.LogDebug("got {count} new items from the backend for diary {diaryId}", newItems.Count, diaryId);
        if (newItems.Count == 0)
        {
            return;
        }

        // Checking before storing means nothing is written after a cancellation.
        cancellationToken.ThrowIfCancellationRequested();
        await argusXtValuesRepository.Store(newItems).ConfigureAwait(false);

        // If cancellation arrives after storing, the stored values are never reported to
        // observers.
        cancellationToken.ThrowIfCancellationRequested();
        IEnumerable<Task> observerTasks = observers.Select(o => o.OnItemsGotFromBackend(newItems, cancellationToken));
        await Task.WhenAll(observerTasks).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns MinValue when there are no local values or all of them are still pending. Otherwise
    /// it returns the newest createdAt among synchronized values plus one second. Example:
    /// synchronized values from 10:00:00 and 10:05:00 and a pending one from 10:07:00 give
    /// 10:05:01.
    /// </summary>
    public async Task<DateTimeOffset> LastSynchronizationAt(string diaryId)
    {
        IReadOnlyList<ArgusXtValues> localItems = await argusXtValuesRepository.Load(diaryId).ConfigureAwait(false);
        if (localItems.Count == 0)
        {
            return DateTimeOffset.MinValue;
        }

        IReadOnlyList<ArgusXtSynchronizationInfo> nonSynchronizedItems = await argusXtSynchronizationRepository.Load(diaryId).ConfigureAwait(false);
        HashSet<string> nonSynchronizedIds = nonSynchronizedItems.Select(item => item.Id).ToHashSet();
        // Pending values are excluded because their createdAt was not confirmed by the backend.
        List<ArgusXtValues> localSynchronizedItems = localItems.Where(item => !nonSynchronizedIds.Contains(item.id!)).ToList();
        if (localSynchronizedItems.Count == 0)
        {
            return DateTimeOffset.MinValue;
        }
        
        return localSynchronizedItems.Max(item => item.createdAt).Add(TimeSpan.FromSeconds(1));
    }

    public void Observe(IArgusXtValueSynchronizationObserver observer) => observers.Add(observer);
    /// <summary>
    /// List.Remove drops only the first matching registration.
    /// </summary>
    public void RemoveObserver(IArgusXtValueSynchronizationObserver observer) => observers.Remove(observer);
}
