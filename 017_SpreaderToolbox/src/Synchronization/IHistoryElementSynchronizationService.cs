/*
 * Synchronizes history elements, either generally or for one diary id, and exposes the
 * NewHistoryElementsReceived event to consumers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.Synchronization
{
    public interface IHistoryElementSynchronizationService
    {
        event EventHandler<HistoryElementsAddedEventArgs> NewHistoryElementsReceived;

        /// <summary>
        /// Performs the general HistoryElement synchronization.
        /// </summary>
        Task Perform(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// This overload is scoped to one diary; default(CancellationToken) equals
        /// CancellationToken.None.
        /// </summary>
        Task Perform(string diaryId, CancellationToken cancellationToken = default(CancellationToken));
    }
}
