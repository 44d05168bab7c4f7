/*
 * Runs one synchronization of a content group under a lock, a Polly policy and a profiler section,
 * then records the outcome. Execute numbers the operation, opens a progress reporter from the
 * mutable context and tracks a start event. It then acquires the content group's lock and runs the
 * caller's perform delegate through the policy, passing a Polly context that carries the logger.
 * On success it stores a new CURRENT ContentGroupInfo stamped with the context's start time; a
 * cancellation is only logged. Any other failure is tracked, marked on the context and published
 * as a SynchronizationErrorMessage. The context is completed and the reporter released in every
 * case, and disposing the flow tells its owner to drop it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.Messaging;
using Microsoft.Extensions.Logging;
using Polly;
using SpreaderToolbox.API.Profiling;
using SpreaderToolbox.Synchronization.Locking;
using SpreaderToolbox.Synchronization.Messages;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Policies;
using SpreaderToolbox.Synchronization.Tracking;
using static SpreaderToolbox.API.Profiling.Profiler;

namespace SpreaderToolbox.Synchronization.Processing
{
    /// <inheritdoc />
    internal sealed class SynchronizationFlow : SafeDisposable, ISynchronizationFlow
    {
        /// <summary>
        /// Shared by all flows and seeded randomly, so operation numbers vary from one process run
        /// to the next. Interlocked.Increment gives each Execute call its own number even when
        /// flows run concurrently, and it wraps to negative values after int.MaxValue.
        /// </summary>
        private static int operationId = new Random().Next();

        private readonly ISynchronizationFlowOwner owner;
        private readonly IContentGroupInfoService contentGroupInfoService;
        private readonly ILockManager lockManager;
        private readonly ITrackingService trackingService;
        private readonly ILogger logger;
        private readonly IAsyncPolicy policy;
        private readonly IMessagePublisher messagePublisher;

        /// <summary>
        /// Set only while Execute is running, so ReportProgress drops any report made outside that
        /// window.
        /// </summary>
        private IProgressReporter<PercentProgress>? progressReporter;

        #region Public Properties

        /// <inheritdoc />
        public IMutableContext Context { get; }

        /// <inheritdoc />
        public ContentGroupInfo ContentGroupInfo { get; private set; }

        /// <inheritdoc />
        public Identifiable ContentGroup => ContentGroupInfo.Identifier;

        /// <inheritdoc/>
        public ISection? ProfilerStep { get; private set; }

        #endregion Public Properties

        /// <summary>
        /// Convenience constructor that creates the "Sync" logger from the factory and forwards
        /// everything else.
        /// </summary>
        public SynchronizationFlow(ISynchronizationFlowOwner owner, IContentGroupInfoService contentGroupInfoService, ILockManager lockManager, ITrackingService trackingService, ILoggerFactory logger, IAsyncPolicy policy, IMutableContext context, ContentGroupInfo contentGroupInfo, IMessagePublisher messagePublisher)
            : this(owner, contentGroupInfoService, lockManager, trackingService, logger.CreateLogger("Sync"), policy, context, contentGroupInfo, messagePublisher)
        {
        }

        public SynchronizationFlow(ISynchronizationFlowOwner owner, IContentGroupInfoService contentGroupInfoService, ILockManager lockManager, ITrackingService trackingService, ILogger logger, IAsyncPolicy policy, IMutableContext context, ContentGroupInfo contentGroupInfo, IMessagePublisher messagePublisher)
        {
            this.owner = owner;
            this.contentGroupInfoService = contentGroupInfoService;
            this.lockManager = lockManager;
            this.trackingService = trackingService;
            this.logger = logger;
            this.policy = policy;
            this.messagePublisher = messagePublisher;

            Context = context;
            ContentGroupInfo = contentGroupInfo;
        }

        /// <inheritdoc />
        public async Task Execute(Func<ISynchronizationFlow, CancellationToken, Task> perform, CancellationToken cancellationToken)
        {
            // A counter at 41 produces "sync #42", which tags the Polly context and every tracking
            // event of this run.
            string operation = "sync #" + Interlocked.Increment(ref operationId);

            var policyContext = CreatePolicyContext(operation);

            var profiler = Profiler.Current;

            // The section is a child of the profiler root and is passed to DoPerform, which hangs
            // its "Executing" step under it.
            using var profile = profiler.Step($"Performing sync for {ContentGroup}", profiler.Root);

            logger.LogDebug($"Starting {ContentGroup} sync (state {ContentGroupInfo.ContentState})");

            var reporter = Context.CreatePartialProgressReporter();

            try
            {
                try
                {
                    progressReporter = reporter;

                    var events = TrackingEvents.ForIdentifier(ContentGroup);

                    trackingService.Track(events.Start, new Dictionary<string, string>
                    {
                        ["ContentState"] = ContentGroupInfo.ContentState.ToString(),
                        ["operation id"] = operation,
                    });

                    // The lock is held across the policy run and the result handling, so the new
                    // ContentGroupInfo is stored before the lock is released.
                    using (await lockManager.Acquire(ContentGroup, cancellationToken).ConfigureAwait(false))
                    {
                        // polly policy; handles exceptions and returns result
                        var result = await policy.ExecuteAndCaptureAsync(
                            (_, ct) => DoPerform(perform, profile, ct),
                            policyContext,
                            cancellationToken).ConfigureAwait(false);

                        // Closed before the result is handled, so the elapsed time and the
                        // profiler text sent to tracking cover the acquire-and-run span and not
                        // the tracking and storing that follow. The using declaration disposes it
                        // again when the method ends.
                        profile.Dispose();

                        await HandleExecutionResult(result, events, operation, profile).ConfigureAwait(false);
                    }
                }
                finally
                {
                    // Runs in a finally block, so the context is completed after success, failure
                    // or cancellation, and also when acquiring the lock throws.
                    Context.Complete();

                    progressReporter = null;
                }
            }
            finally
            {
                // The outer finally disposes the reporter only after the context has been
                // completed and the field cleared.
                reporter?.Dispose();
            }
        }

        /// <summary>
        /// The Polly context is named after the operation and carries the logger, so policies can
        /// log through the GetLogger and TryLog extensions.
        /// </summary>
        private Context CreatePolicyContext(string operation)
        {
            var context = new Context(operation);
            context.SetLogger(logger);
            return context;
        }

        /// <inheritdoc />
        public void ReportProgress(PercentProgress progress)
        {
            // safeguard to avoid an abusing implementation calling us after being disposed
            progressReporter?.Report(progress);
        }

        /// <summary>
        /// Opens a child "Executing" step and exposes it through ProfilerStep while perform runs,
        /// so the delegate can nest its own sections. The finally block closes the step and clears
        /// the property even when the delegate throws.
        /// </summary>
        private async Task DoPerform(Func<ISynchronizationFlow, CancellationToken, Task> perform, ISection profile, CancellationToken ct)
        {
            profile = profile.Step("Executing");
            try
            {
                ProfilerStep = profile;

                await perform(this, ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            finally
            {
                profile.Dispose();
                ProfilerStep = null;
            }
        }

        /// <summary>
        /// One property set, holding the operation id and the profiler timings, is used for both
        /// success and failure tracking.
        /// </summary>
        private async Task HandleExecutionResult(PolicyResult result, ISyncTrackingEvents events, string operation, ISection profile)
        {
            var properties = new Dictionary<string, string>
            {
                ["operation id"] = operation,
                ["profiler summary"] = profile.Elapsed.ToString(),
                ["profiler detailed"] = profile.ToString(),
            };

            // Only a successful outcome replaces and persists ContentGroupInfo. A cancellation or
            // failure leaves the stored state unchanged, so the next flow created for this group
            // loads the old state.
            if (result.Outcome == OutcomeType.Successful)
            {
                // only update sync state if we actually succeeded

                logger.LogInformation($"{ContentGroup} sync was successful");

                trackingService.Track(events.Success, properties);

                // Stamped with Context.StartedAt, which is when the run began and not when it
                // finished.
                ContentGroupInfo = new(ContentGroup, SynchronizationState.CURRENT, Context.StartedAt);

                await contentGroupInfoService.StoreAsync(ContentGroupInfo).ConfigureAwait(false);
            }
            else if (result.FinalException is OperationCanceledException)
            {
                logger.LogInformation($"{ContentGroup} sync was canceled");
            }
            else
            {
                logger.LogWarning($"{ContentGroup} sync failed with exception {result.FinalException.Message}");

                // something failed independent of timeout or circuit breaker failures

                trackingService.TrackException(events.Failed, result.FinalException, properties);

                Context.Failed(result.FinalException);

                // notify the rest of the application that something failed
                await messagePublisher.PublishAsync(new SynchronizationErrorMessage(this, result.FinalException, ContentGroup)).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // The finalizer path has nothing to release, so cleanup happens only on an explicit
            // Dispose.
            if (!disposing)
            {
                return;
            }

            // If the flow is disposed during Execute, later ReportProgress calls find null and do
            // nothing.
            progressReporter?.Dispose();
            progressReporter = null;

            // Removes this flow from the owner's active list.
            owner.InformDisposed(this);
        }
    }
}
