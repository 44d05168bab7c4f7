/*
 * Contract of the ArgusXt synchronization service: push pending values for every diary, pull new
 * ones for a single diary, and register or remove observers.
 */
namespace SpreaderToolbox.Synchronization.Entities.Diaries.ArgusXt;

public interface IArgusXtValuesSynchronizationService
{
    Task SendItemsToBackend(CancellationToken cancellationToken = default);
    Task GetAndStoreItemsFromBackend(string diaryId, CancellationToken cancellationToken = default);
    void Observe(IArgusXtValueSynchronizationObserver observer);
    void RemoveObserver(IArgusXtValueSynchronizationObserver observer);
}
