/*
 * Entry point for starting synchronization, either by mode with optional options or with a mutable
 * context the caller supplies. It exposes the current context and raises an event when that
 * context changes. By default a run is incremental, with no options and no cancellation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization
{
    public interface ISynchronizationService
    {
        IContext CurrentContext { get; }
        
        void TriggerSynchronization(SynchronizationModeRequest mode = SynchronizationModeRequest.INCREMENTAL, IDictionary<string, object>? options = null, CancellationToken cancellationToken = default);

        Task TriggerSynchronizationAsync(SynchronizationModeRequest mode = SynchronizationModeRequest.INCREMENTAL, IDictionary<string, object>? options = null, CancellationToken cancellationToken = default);

        Task TriggerSynchronizationAsync(IMutableContext context, CancellationToken cancellationToken = default);

        event EventHandler<ContextChangedEventArgs>? CurrentContextHasChanged;
    }
}
