/*
 * Tracks over MQTT which apps are alive for each machine number, and announces this app's own
 * liveness. Start records this app's identifier and subscribes each machine number to its state
 * and request topics through Add. It can also start a timer that publishes this app's state every
 * half alive interval. States from other apps land in a nested dictionary that IsAlive reads, and
 * a matching request triggers an immediate publish. RequestIsAliveStatus publishes a request and
 * awaits one shared completion source, which HandleAppStateMessage completes. Start must run
 * first, because the other members read the identifier and interval it sets.
 */
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.AppFramework.Core.Timers;
using Microsoft.Extensions.Logging;
using MQTTnet.Protocol;
using SpreaderToolbox.MQTT.Subscriptions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.MQTT.AppState
{
    public class ApplicationAliveStatusService : SafeDisposable, IApplicationAliveStatusService
    {
        /// <summary>
        /// A state older than two minutes counts as not alive, and the send timer fires every
        /// minute.
        /// </summary>
        private static readonly TimeSpan DEFAULT_ALIVE_TIME_SPAN = TimeSpan.FromMinutes(2);

        private readonly IMqttConnectionService mqttConnectionService;
        private readonly ITimerFactory timerFactory;
        private readonly ILogger<ApplicationAliveStatusService> logger;

        /// <summary>
        /// Only one request is pending at a time: each RequestIsAliveStatus call replaces these
        /// three fields under lockObject.
        /// </summary>
        private TaskCompletionSource<bool> requestAliveCompletionSource;
        private string waitingForAliveStatusMachineNumber;
        private string waitingForAliveStatusAppIdentifier;

        /// <summary>
        /// The outer key is the machine number from the state topic and the inner key is the
        /// sender's app identifier. Both use the default case-sensitive comparer, although
        /// identifier matching elsewhere ignores case.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, AppStatePayload>> states =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, AppStatePayload>>();
        private readonly IList<IInterval> timers = new List<IInterval>();
        /// <summary>
        /// Each Add call stores two handles here. Remove disposes and empties a list but keeps its
        /// key.
        /// </summary>
        private readonly ConcurrentDictionary<string, IList<IAsyncDisposable>> subscriptions =
            new ConcurrentDictionary<string, IList<IAsyncDisposable>>();
        /// <summary>
        /// The machine numbers this app publishes for and answers requests for. Only Start appends
        /// to this list, so numbers subscribed later through Add alone are neither published nor
        /// answered.
        /// </summary>
        private readonly IList<string> myMachineNumbers = new List<string>();
        private readonly object lockObject = new object();

        /// <summary>
        /// The freshness window, used both by IsAlive and for skipping stale requests.
        /// </summary>
        private TimeSpan isAliveInterval = DEFAULT_ALIVE_TIME_SPAN;
        private string myAppIdentifier = string.Empty;

        public ApplicationAliveStatusService(
            IMqttConnectionService mqttConnectionService,
            ITimerFactory timerFactory,
            ILoggerFactory loggerFactory)
        {
            this.mqttConnectionService = mqttConnectionService;
            this.timerFactory = timerFactory;
            logger = loggerFactory.CreateLogger<ApplicationAliveStatusService>(this);
        }

        /// <summary>
        /// Each number is subscribed before it is recorded, so a failed subscription aborts Start
        /// and leaves that number out. Calling Start again starts another timer and appends the
        /// numbers again.
        /// </summary>
        public async Task Start(
            string appIdentifier,
            IReadOnlyList<string> machineNumbers,
            TimeSpan? isAliveTimeSpan = null,
            bool sendAliveMessage = true)
        {
            myAppIdentifier = appIdentifier;

            foreach (var machineNumber in machineNumbers)
            {
                await Add(machineNumber).ConfigureAwait(false);
                myMachineNumbers.Add(machineNumber);
            }

            // Set after the subscriptions, so messages handled during the loop still see the
            // previous interval. A null argument gives two minutes.
            this.isAliveInterval = isAliveTimeSpan ?? DEFAULT_ALIVE_TIME_SPAN;

            if (sendAliveMessage)
            {
                // Sends at half the window: with two minutes the state goes out every 60 seconds,
                // so a receiver gets two states per window.
                StartSendAliveTimer(isAliveInterval / 2);
            }

            logger.LogInformation(
                "started application alive status messages for appIdentifier={appIdentifier} and machine numbers={numbers}",
                appIdentifier,
                string.Join(";", machineNumbers));
        }

        /// <summary>
        /// Subscribes to the state topic and then the request topic; it does not add the number to
        /// myMachineNumbers.
        /// </summary>
        public async Task Add(string machineNumber)
        {
            var aliveStateSubscription = await SubscribeToIsAliveStateMessage(machineNumber).ConfigureAwait(false);
            var requestStateSubscription = await SubscribeToIsAliveStateRequest(machineNumber).ConfigureAwait(false);

            AddMachineNumberSubscription(machineNumber, aliveStateSubscription);
            AddMachineNumberSubscription(machineNumber, requestStateSubscription);

            logger.LogDebug("added application alive status message for machine number {machineNumber}", machineNumber);
        }

        public async Task Remove(string machineNumber)
        {
            // Removed first so the timer stops publishing for this number. Other apps' states stay
            // in states, so IsAlive still answers from the last data received.
            myMachineNumbers.Remove(machineNumber);

            if (subscriptions.TryGetValue(machineNumber, out var disposables))
            {
                foreach (var disposable in disposables)
                {
                    await disposable.DisposeAsync().ConfigureAwait(false);
                }

                // The emptied list stays under its key, and a later Add appends to it.
                subscriptions[machineNumber].Clear();
            }

            logger.LogDebug("removed application alive status message for machine number {machineNumber}", machineNumber);
        }

        // since other apps can be affiliated to "my" spreader, we need to subscribe separately for each machine number
        private async Task<IAsyncDisposable> SubscribeToIsAliveStateMessage(string machineNumber)
        {
            var topic = new AppStateTopic(machineNumber);
            // This app's own states also come back on this topic, because SendIsAlive publishes
            // here; HandleAppStateMessage drops them.
            var handler = SubscriptionHandle.Relay<AppStateTopic, AppStatePayload>(topic, HandleAppStateMessage);

            return await mqttConnectionService.Subscribe(handler).ConfigureAwait(false);
        }

        // since other apps can be affiliated to "my" spreader, we need to subscribe separately for each machine number
        private async Task<IAsyncDisposable> SubscribeToIsAliveStateRequest(string machineNumber)
        {
            var topic = new AppStateRequestTopic(machineNumber);
            var handler = SubscriptionHandle.Relay<AppStateRequestTopic, AppStateRequestPayload>(topic, SendMyAppState);

            return await mqttConnectionService.Subscribe(handler).ConfigureAwait(false);
        }

        private void AddMachineNumberSubscription(string machineNumber, IAsyncDisposable subscription)
        {
            // Reuses the existing list, including one emptied by Remove, or creates a new one. The
            // indexer store makes a new list visible in the dictionary.
            if (!subscriptions.TryGetValue(machineNumber, out var handles))
            {
                handles = new List<IAsyncDisposable>();
            }

            handles.Add(subscription);
            subscriptions[machineNumber] = handles;
        }

        private bool SendMyAppState(Message<AppStateRequestTopic, AppStateRequestPayload> message)
        {
            // The machine number check is case-sensitive through List.Contains, while the app
            // identifier check ignores case.
            if (!myMachineNumbers.Contains(message.Payload.MachineNumber) ||
                !string.Equals(myAppIdentifier, message.Payload.AppIdentifier, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Measures the request's age by this host's clock. For example, a request stamped
            // three minutes ago under a two-minute window is skipped.
            var timeSpan = DateTimeOffset.UtcNow - message.Payload.RequestedAt;

            // message shouldn't be relevant anymore, maybe because of network latency
            if (timeSpan > isAliveInterval)
            {
                return true;
            }

            // Not awaited because the handler is synchronous. The continuation runs only on
            // failure; it logs each inner exception and marks it handled, so the fault is
            // observed.
            SendIsAlive(message.Payload.MachineNumber).ContinueWith(
                task =>
                {
                    task.Exception?.Handle(
                        exception =>
                        {
                            logger.LogError(exception, "exception while sending alive status");
                            return true;
                        });
                },
                TaskContinuationOptions.OnlyOnFaulted);

            return true;
        }

        private void StartSendAliveTimer(TimeSpan interval)
        {
            // this job runs forever and sends an is alive message for all registered machine numbers
            var timer = timerFactory.NewInterval(interval, _ => SendIsAlive());

            timer.Start();

            timers.Add(timer);
        }

        /// <summary>
        /// Starts one publish per machine number before awaiting any of them, so a slow publish
        /// does not hold up the rest. The returned task faults if any publish fails.
        /// </summary>
        private async Task SendIsAlive()
        {
            var tasks = new List<Task>();

            foreach (var machineNumber in myMachineNumbers)
            {
                tasks.Add(SendIsAlive(machineNumber));
            }

            await Task.WhenAll(tasks).ConfigureAwait(false);
        }

        private async Task SendIsAlive(string machineNumber)
        {
            logger.LogDebug(
                "sending alive message for {machineNumber} and app identifier {appIdentifier}",
                machineNumber,
                myAppIdentifier);

            var topic = new AppStateTopic(machineNumber);
            // LastTimeActive is this host's UtcNow, and receivers compare it with their own clock,
            // so clock skew between hosts shifts their IsAlive result.
            var payload = new AppStatePayload(machineNumber, myAppIdentifier, DateTimeOffset.UtcNow);
            // With at-most-once delivery, a lost state is not resent; only the next timer tick
            // replaces it.
            var message = Message.Create(topic, payload, MqttQualityOfServiceLevel.AtMostOnce);

            await mqttConnectionService.Publish(message).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses this app's window, not the sender's. With two minutes, a state from 90 seconds ago
        /// counts as alive, and a pair never seen gets MinValue and counts as not alive. Blank
        /// arguments throw ArgumentException.
        /// </summary>
        public bool IsAlive(string machineNumber, string appIdentifier)
        {
            var state = GetPersistedAppStatePayload(machineNumber, appIdentifier);
            var isAlive = DateTimeOffset.UtcNow - state.LastTimeActive <= isAliveInterval;

            logger.LogDebug(
                "app for machine number {machineNumber} and identifier {appIdentifier} is {result}. Last active time was {lastActive}.",
                machineNumber,
                appIdentifier,
                isAlive ? "alive" : "not alive",
                state.LastTimeActive);

            return isAlive;
        }

        public async Task<bool> RequestIsAliveStatus(
            string machineNumber,
            string appIdentifier,
            CancellationToken cancellationToken)
        {
            // Asking about this app itself returns true at once, without publishing anything.
            if (string.Equals(appIdentifier, myAppIdentifier, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Locked so HandleAppStateMessage never sees the three fields half updated.
            lock (lockObject)
            {
                requestAliveCompletionSource = new TaskCompletionSource<bool>();
                waitingForAliveStatusMachineNumber = machineNumber;
                waitingForAliveStatusAppIdentifier = appIdentifier;
            }

            // cancel the task completion source if the token is cancelled
            cancellationToken.Register(() =>
            {
                // result is not relevant anyway, since task itself has been cancelled
                requestAliveCompletionSource?.TrySetCanceled();
            });

            // The request's timestamp lets the answering app skip it once it is stale.
            var topic = new AppStateRequestTopic(machineNumber);
            var payload = new AppStateRequestPayload(machineNumber, appIdentifier, DateTimeOffset.UtcNow);
            var message = Message.Create(topic, payload, MqttQualityOfServiceLevel.AtMostOnce);

            logger.LogDebug(
                "requesting alive message for machine number {machineNumber} and app identifier {appIdentifier}.",
                machineNumber,
                appIdentifier);

            // Published only after the completion source is in place, so a fast reply can still
            // complete it.
            await mqttConnectionService.Publish(message).ConfigureAwait(false);

            // Completes when the app asked about reports for this machine number; without a
            // cancellable token this can wait forever.
            return await requestAliveCompletionSource.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Stores the received alive state of another app and completes a pending alive request
        /// for its machine number.
        /// </summary>
        /// <param name="message">contains the received state.</param>
        /// <returns><c>false</c> if the state belongs to this app, <c>true</c> otherwise.</returns>
        private bool HandleAppStateMessage(Message<AppStateTopic, AppStatePayload> message)
        {
            // Storage is keyed by the topic's identifier, but the pending-request match below uses
            // the payload's machine number.
            var machineNumber = message.Topic.SpreaderIdentifier;
            var appIdentifier = message.Payload.AppIdentifier;

            // Drops this app's own states, which arrive because it publishes on topics it also
            // subscribes to.
            if (string.Equals(appIdentifier, myAppIdentifier, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!states.TryGetValue(machineNumber, out var statePerApp))
            {
                statePerApp = new ConcurrentDictionary<string, AppStatePayload>();
            }

            // The last message received wins, whatever its LastTimeActive.
            statePerApp[appIdentifier] = message.Payload;
            states[machineNumber] = statePerApp;

            lock (lockObject)
            {
                // Both comparisons ignore case. A null waiting number, as when nothing is pending
                // or the request was already answered, matches no non-null payload number.
                if (string.Equals(
                    waitingForAliveStatusMachineNumber,
                    message.Payload.MachineNumber,
                    StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(waitingForAliveStatusAppIdentifier, appIdentifier, StringComparison.OrdinalIgnoreCase))
                {
                    // Cleared so later states do not complete the request again. TrySetResult does
                    // nothing if the source was already cancelled, and the result set here is
                    // always true.
                    waitingForAliveStatusMachineNumber = null;
                    requestAliveCompletionSource?.TrySetResult(true);
                }
            }

            logger.LogDebug(
                "handled alive message for machine number {machineNumber} and app identifier {appIdentifier} " +
                "with last active time {lastTimeActive}",
                machineNumber,
                appIdentifier,
                message.Payload.LastTimeActive);


            return true;
        }

        /// <summary>
        /// Throws for null, empty or whitespace arguments. An unknown pair yields a new payload
        /// dated MinValue, which IsAlive reports as not alive.
        /// </summary>
        private AppStatePayload GetPersistedAppStatePayload(string machineNumber, string appIdentifier)
        {
            if (string.IsNullOrWhiteSpace(machineNumber))
            {
                throw new ArgumentException("You have to provide a machine number", nameof(machineNumber));
            }

            if (string.IsNullOrWhiteSpace(appIdentifier))
            {
                throw new ArgumentException("You have to provide an app identifier", nameof(appIdentifier));
            }

            if (states.TryGetValue(machineNumber, out var statePerApp) &&
                statePerApp.TryGetValue(appIdentifier, out var payload))
            {
                return payload;
            }

            return new AppStatePayload(machineNumber, appIdentifier, DateTimeOffset.MinValue);
        }

        protected override void Dispose(bool disposing)
        {
            // Timers are disposed first so no new publish starts while subscriptions are released;
            // the disposing flag is not consulted.
            foreach (var timer in timers)
            {
                timer.Dispose();
            }

            timers.Clear();

            foreach (var unused in subscriptions.SelectMany(i => i.Value))
            {
#pragma warning disable 4014
                unused.DisposeAsync();
#pragma warning restore 4014
            }

            subscriptions.Clear();
        }
    }
}
