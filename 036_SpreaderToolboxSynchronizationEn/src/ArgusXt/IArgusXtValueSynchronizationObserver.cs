/*
 * Callback contract the synchronization service invokes with each batch of values it posted to, or
 * received from, the backend.
 */
using Selviria.SelmeRo.CommonTypes.Public.ArgusXt;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ArgusXt;

public interface IArgusXtValueSynchronizationObserver
{
    Task OnItemsSentToBackend(IReadOnlyList<ArgusXtValues> items, CancellationToken cancellationToken = default);
    Task OnItemsGotFromBackend(IReadOnlyList<ArgusXtValues> items, CancellationToken cancellationToken = default);
}
