/*
 * Creates synchronization flows and keeps a list of those not yet disposed. Both public Create
 * overloads first load the stored ContentGroupInfo for the content group. One then uses a fixed
 * policy, while the other lets a selector choose the policy from the loaded info. Each flow gets
 * this factory as its owner plus the shared services, is added to the list under a lock, and
 * removes itself through InformDisposed when disposed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Selviria.IoM.Messaging;
using Microsoft.Extensions.Logging;
using Polly;
using SpreaderToolbox.Synchronization.Locking;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Tracking;

namespace SpreaderToolbox.Synchronization.Processing
{
    internal sealed class SynchronizationFlowFactory : ISynchronizationFlowFactory, ISynchronizationFlowOwner
    {
        private readonly IContentGroupInfoService contentGroupInfoService;
        private readonly ILockManager lockManager;
        private readonly ITrackingService trackingService;
        private readonly IMessagePublisher messagePublisher;
        private readonly ILogger logger;

        /// <summary>
        /// Locked on itself: the synchronizations of several profiles create and dispose their flows
        /// at the same time.
        /// </summary>
        private readonly List<ISynchronizationFlow> flows = new();

        /// <summary>
        /// Returns the same list instance that the lock guards, not a snapshot, and reading it
        /// takes no lock.
        /// </summary>
        public IReadOnlyList<ISynchronizationFlow> ActiveFlows => flows;

        public SynchronizationFlowFactory(IContentGroupInfoService contentGroupInfoService, ILockManager lockManager, ITrackingService trackingService, ILoggerFactory logger, IMessagePublisher messagePublisher)
        {
            this.contentGroupInfoService = contentGroupInfoService;
            this.lockManager = lockManager;
            this.trackingService = trackingService;
            this.logger = logger.CreateLogger("Sync");
            this.messagePublisher = messagePublisher;
        }

        public async Task<ISynchronizationFlow> Create(IMutableContext context, Identifiable contentGroup, IAsyncPolicy policy)
        {
            var contentGroupInfo = await contentGroupInfoService.LoadAsync(contentGroup).ConfigureAwait(false);

            return Create(context, contentGroupInfo, policy);
        }

        /// <summary>
        /// The selector receives the freshly loaded info, so the policy can depend on the group's
        /// stored synchronization state.
        /// </summary>
        public async Task<ISynchronizationFlow> Create(IMutableContext context, Identifiable contentGroup, Func<ContentGroupInfo, IAsyncPolicy> policySelector)
        {
            var contentGroupInfo = await contentGroupInfoService.LoadAsync(contentGroup).ConfigureAwait(false);

            return Create(context, contentGroupInfo, policySelector(contentGroupInfo));
        }

        private ISynchronizationFlow Create(IMutableContext context, ContentGroupInfo info, IAsyncPolicy policy)
        {
            // Every flow shares the factory's one "Sync" logger through the constructor that takes
            // an ILogger.
            var flow = new SynchronizationFlow(this, contentGroupInfoService, lockManager, trackingService, logger, policy, context, info, messagePublisher);

            // Locked because flows for several profiles can be created and disposed at the same
            // time.
            lock (flows) flows.Add(flow);

            return flow;
        }

        /// <summary>
        /// Explicit implementation, reachable only through ISynchronizationFlowOwner, which each
        /// flow calls from its Dispose. It uses the same lock as Create.
        /// </summary>
        void ISynchronizationFlowOwner.InformDisposed(ISynchronizationFlow flow) { lock (flows) flows.Remove(flow); }
    }
}
