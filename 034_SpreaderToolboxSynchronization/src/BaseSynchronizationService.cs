using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Nito.Disposables;
using SpreaderToolbox.API.Profiling;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Processing;

namespace SpreaderToolbox.Synchronization
{
    /// <summary>
    /// Base for the synchronization entry points. Only one context is current at a time, and
    /// starting a new run cancels the previous one.
    /// </summary>
    public abstract class BaseSynchronizationService : ISynchronizationService
    {
        public const string LOG_TAG = "Sync";

        /// <summary>
        /// This synchronization service cannot be instantiated from the outside.
        /// </summary>
        protected BaseSynchronizationService(ISynchronizationFlowFactory synchronizationFlowFactory, ILoggerFactory logger)
        {
            SynchronizationFlowFactory = synchronizationFlowFactory;
            // The category is LOG_TAG, so every subclass logs under "Sync".
            Logger = logger.CreateLogger(LOG_TAG);
            loggerFactory = logger;
        }

        /// <summary>
        /// The synchronization flow factory is used to access data repositories.
        /// </summary>
        protected ISynchronizationFlowFactory SynchronizationFlowFactory { get; }

        /// <summary>
        /// The logger to be used to report to the main log
        /// </summary>
        protected ILogger Logger { get; }

        /// <summary>
        /// Gets the currently ongoing synchronization context. It may be NULL in case no synchronization
        /// is happening at the moment.
        /// </summary>
        public IContext CurrentContext
        {
            get => currentContext;
            // Every assignment raises CurrentContextHasChanged, including the reset to null when a
            // run ends.
            private set
            {
                currentContext = value;
                CurrentContextHasChanged?.Invoke(
                    this,
                    new ContextChangedEventArgs
                    {
                        Context = currentContext
                    }
                );
            }
        }

        public event EventHandler<ContextChangedEventArgs> CurrentContextHasChanged;

        /// <summary>
        /// Triggers a synchronization using the provided parameters.
        ///
        /// The optional cancellation token can be used to abort the synchronization.
        /// </summary>
        /// <remarks>
        /// In case an error occurs this method does **NOT** throw an exception. Instead it will log the error for later analysis.
        /// </remarks>
        public async void TriggerSynchronization(
            SynchronizationModeRequest mode = SynchronizationModeRequest.INCREMENTAL,
            IDictionary<string, object> options = null,
            CancellationToken cancellationToken = default)
        {
            try
            {
                await TriggerSynchronizationAsync(
                    mode, options,
                    cancellationToken
                ).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Exception occured during synchronization");
            }
        }

        /// <summary>
        /// Triggers a synchronization using the provided parameters.
        ///
        /// In case of a failure the whole process is aborted and an exception is thrown.
        /// 
        /// The optional cancellation token can be used to abort the synchronization.
        /// </summary>
        public async Task TriggerSynchronizationAsync(
            SynchronizationModeRequest mode = SynchronizationModeRequest.INCREMENTAL,
            IDictionary<string, object> options = null,
            CancellationToken cancellationToken = default)
        {
            // A null options argument becomes an empty dictionary, so the context always gets a
            // non-null map.
            var context = CreateSynchronizationContext(
                options ?? new Dictionary<string, object>(),
                cancellationToken
            );

            await TriggerSynchronizationAsync(context, cancellationToken).ConfigureAwait(false);
        }

        public async Task TriggerSynchronizationAsync(
            IMutableContext context,
            CancellationToken cancellationToken = default)
        {
            // Cancel any run still going before replacing it, so that two runs never write the
            // same stores at once.
            CurrentContext?.Cancel();
            CurrentContext = context;

            // The caller's token is handed to the context. The run below then observes the
            // context's token rather than the raw parameter.
            context.UpdateCancellationToken(cancellationToken);

            using (StartProfiling(context.Mode))
            {
                // Cancellation is logged and swallowed. The context completes and closes in every
                // case, while any other exception still propagates.
                try
                {
                    await DoTriggerSynchronization(context, CurrentContext.CancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    Logger.LogDebug("synchronization canceled");
                }
                finally
                {
                    context.Complete();
                    lock (lck)
                    {
                        if (ReferenceEquals(CurrentContext, context))
                        {
                            CloseContext();
                        }
                    }
                }
            }
        }

        protected abstract Task DoTriggerSynchronization(
            IMutableContext context,
            CancellationToken cancellationToken);

        /// <summary>
        /// Profiling runs only for FULL mode. Other modes get a no-op disposable, so the using
        /// block above still works.
        /// </summary>
        private IDisposable StartProfiling(SynchronizationModeRequest mode)
        {
            if (mode != SynchronizationModeRequest.FULL)
            {
                return new Disposable(null);
            }

            // Dumps whatever the profiler collected earlier, before Configure starts a new "total"
            // profile.
            if (Logger.IsEnabled(LogLevel.Trace))
            {
                Logger.LogTrace(Profiler.Current.Render());
            }

            Profiler.Configure("total");

            return new Disposable(() =>
            {
                if (Logger.IsEnabled(LogLevel.Trace))
                {
                    Logger.LogTrace(Profiler.Current.Render());
                }
            });
        }

        private IMutableContext CreateSynchronizationContext(
            IDictionary<string, object> options,
            CancellationToken cancellationToken)
            => new MutableContext(
                DateTimeOffset.UtcNow,
                cancellationToken,
                "main",
                options: options,
                loggerFactory: this.loggerFactory
            );

        /// <summary>
        /// Clears the current context under the lock, so CurrentContext is null once the run is
        /// finished.
        /// </summary>
        private void CloseContext()
        {
            lock (lck)
            {
                CurrentContext?.Cancel();
                CurrentContext = null;
            }
        }

        private IContext currentContext;
        private readonly object lck = new object();
        private readonly ILoggerFactory loggerFactory;
    }
}
