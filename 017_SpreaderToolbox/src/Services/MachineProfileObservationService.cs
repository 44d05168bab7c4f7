/*
 * Subscribes to MQTT history element and diary state topics for each observed spreader serial
 * number and keeps the returned handles so that they can be released later. Observe creates the
 * dictionary entry before subscribing, and StopObserving or disposal removes the entry and
 * disposes its handles. Both message handlers accept messages only for serial numbers still in the
 * dictionary. They then start background synchronization: history elements by diary id, and all
 * diaries when a diary state says "updated".
 */
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using Prism.Ioc;
using SpreaderToolbox.MQTT;
using SpreaderToolbox.MQTT.Diary;
using SpreaderToolbox.MQTT.HistoryElements;
using SpreaderToolbox.MQTT.Subscriptions;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Diaries;
using SpreaderToolbox.Synchronization.Entities.Diaries;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.Services
{
    /// <inheritdoc cref="IMachineProfileObservationService" />
    public class MachineProfileObservationService : SafeAsyncDisposable, IMachineProfileObservationService
    {
        /// <summary>
        /// Keyed by spreader serial number; each list holds that spreader's subscription handles,
        /// at most two as added by Observe.
        /// </summary>
        private readonly ConcurrentDictionary<string, IList<IAsyncDisposable>> subscriptions = new();

        private readonly IMqttConnectionService mqttConnectionService;
        private readonly IHistoryElementSynchronizationService historyElementSynchronizationService;
        private readonly IContainerProvider containerProvider;
        private readonly ILogger logger;

        /// <summary>Creates a new instance of the <see cref="MachineProfileObservationService" /> class.</summary>
        /// <param name="mqttConnectionService">The mqtt connection service</param>
        /// <param name="loggerFactory">The logger factory.</param>
        /// <param name="historyElementSynchronizationService">The service for historyElement synchronization.</param>
        /// <param name="containerProvider">The container provider to resolve service</param>
        public MachineProfileObservationService(IMqttConnectionService mqttConnectionService, ILoggerFactory loggerFactory, IHistoryElementSynchronizationService historyElementSynchronizationService, IContainerProvider containerProvider)
        {
            this.mqttConnectionService = mqttConnectionService;
            this.historyElementSynchronizationService = historyElementSynchronizationService;
            this.containerProvider = containerProvider;
            logger = loggerFactory.CreateLogger(this);
        }

        /// <inheritdoc />
        public Action<Message<DiaryStateTopic, DiaryStatePayload>> DiaryUpdateMessageReceived { get; set; }

        /// <inheritdoc />
        public async Task Observe(MachineProfile profile)
        {
            var spreaderIdentifier = profile.spreader?.serialNumber;

            // A blank serial number or an already observed spreader is skipped, so a duplicate
            // Observe call never subscribes twice.
            if (string.IsNullOrWhiteSpace(spreaderIdentifier) || subscriptions.ContainsKey(spreaderIdentifier))
            {
                logger.LogWarning("not observing profile because {serialNumber} is null or subscription already contains this identifier", "serialNumber");
                return;
            }

            // The entry exists before any subscription, so the helpers' Add calls have a list and
            // handlers accept messages that arrive right away.
            subscriptions[spreaderIdentifier] = new List<IAsyncDisposable>();

            await ObserveHistoryElements(spreaderIdentifier).ConfigureAwait(false);
            await ObserveDiaryUpdates(spreaderIdentifier).ConfigureAwait(false);
        }

        private async Task ObserveHistoryElements(string spreaderIdentifier)
        {
            var historyElementSubscription = SubscriptionHandle.Relay<HistoryElementStateTopic, HistoryElementStatePayload>(
                new HistoryElementStateTopic(spreaderIdentifier, "+"), OnHistoryElementMessageReceived);
            var disposable = await mqttConnectionService.Subscribe(historyElementSubscription).ConfigureAwait(false);
            subscriptions[spreaderIdentifier].Add(disposable);
        }

        private async Task ObserveDiaryUpdates(string spreaderIdentifier)
        {
            var historyElementSubscription = SubscriptionHandle.Relay<DiaryStateTopic, DiaryStatePayload>(
                new DiaryStateTopic(spreaderIdentifier, "+"), OnDiaryUpdateMessageReceived);
            var disposable = await mqttConnectionService.Subscribe(historyElementSubscription).ConfigureAwait(false);
            subscriptions[spreaderIdentifier].Add(disposable);
        }

        /// <inheritdoc />
        public async Task StopObserving(MachineProfile profile)
        {
            var spreaderIdentifier = profile.spreader?.serialNumber;
            if (string.IsNullOrWhiteSpace(spreaderIdentifier))
            {
                logger.LogDebug("cannot stop observation because given spreaderIdentifier is null or empty.");
                return;
            }

            // Removing the key first makes both handlers reject further messages for this spreader
            // while its handles are being disposed; an unknown serial number is a no-op.
            if (subscriptions.TryRemove(spreaderIdentifier, out var disposables))
            {
                await DisposeList(disposables).ConfigureAwait(false);
            }
        }

        private bool OnDiaryUpdateMessageReceived(Message<DiaryStateTopic, DiaryStatePayload> message)
        {
            // Messages for spreaders no longer observed are dropped.
            if (!subscriptions.ContainsKey(message.Topic.SpreaderIdentifier))
            {
                logger.LogDebug("not handling this message because the identifier ({spreaderIdentifier}) is unknown.", message.Topic.SpreaderIdentifier);
                return false;
            }

            // The callback sees every diary state message for an observed spreader, not only
            // "updated" ones.
            DiaryUpdateMessageReceived?.Invoke(message);

            if (message.Payload.Information != "updated")
            {
                logger.LogDebug("not handling this message because payload information is {command} but needed {updated}", message.Payload.Information, "updated");
                return false;
            }

            // don't await because, we don't want to block anything.
            _ = containerProvider.Resolve<IDiaryEntitySynchronization>().Perform(DiarySynchronizationContext.Create(), CancellationToken.None);
            // True means a synchronization was started; false means the message was ignored.
            return true;
        }

        private bool OnHistoryElementMessageReceived(Message<HistoryElementStateTopic, HistoryElementStatePayload> message)
        {
            if (!subscriptions.ContainsKey(message.Topic.SpreaderIdentifier))
            {
                logger.LogDebug("not handling this message because the identifier ({spreaderIdentifier}) is unknown.", message.Topic.SpreaderIdentifier);
                return false;
            }

            // don't await because, we don't want to block anything.
            historyElementSynchronizationService.Perform(message.Payload.DiaryId, CancellationToken.None).Ignore();
            return true;
        }

        /// <inheritdoc />
        protected override async ValueTask DisposeAsync(bool disposing)
        {
            // Subscriptions are released only on explicit disposal, not on the finalizer path.
            if (!disposing)
                return;

            foreach (var disposables in subscriptions.Values)
            {
                await DisposeList(disposables).ConfigureAwait(false);
            }

            // Cleared after disposal, so later messages for any spreader are rejected.
            subscriptions.Clear();
        }

        /// <summary>
        /// Handles are disposed one after another in the order they were added.
        /// </summary>
        private async Task DisposeList(IList<IAsyncDisposable> disposables)
        {
            foreach (var subscription in disposables)
            {
                await subscription.DisposeAsync().ConfigureAwait(false);
            }
        }
    }
}
