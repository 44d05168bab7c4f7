/*
 * Keeps one MQTT client connected to the broker named by the connection string and routes messages
 * between that client and typed subscribers. Start launches a background loop that connects and
 * retries every five seconds until Stop or disposal cancels it. Subscribe registers a handler
 * delegate under the formatted topic and subscribes the client only for a topic's first handler;
 * the returned disposable removes that handler again. Incoming messages and replayed cached
 * messages go through HandleMessage, which runs every matching handler and caches the message per
 * topic when no handler accepts it. Publishes made while disconnected are queued and sent by the
 * connect handler after it resubscribes the topics.
 */
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;
using MQTTnet;
using MQTTnet.Protocol;
using SpreaderToolbox.MQTT.Messages;
using SpreaderToolbox.MQTT.Subscriptions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.MQTT
{
    public sealed class MqttConnectionService : SafeDisposable, IMqttConnectionService
    {
        private readonly ILogger<MqttConnectionService> logger;
        private readonly IMqttConnectionString connectionString;
        private readonly IMessageParser messageParser;
        private readonly IMessageFormatter messageFormatter;
        private readonly IMqttClient client;
        private readonly IMqttMessageCache messageCache;
        /// <summary>
        /// Maps each formatted topic string to the handlers registered for it. Each list is locked
        /// whenever it is read or changed, because the concurrent dictionary guards only its own
        /// entries and not the lists inside them. A list can stay in the map, empty, after its last
        /// handler leaves.
        /// </summary>
        private readonly ConcurrentDictionary<string, List<Func<MqttApplicationMessage, bool>>> subscriptionHandlers = new ConcurrentDictionary<string, List<Func<MqttApplicationMessage, bool>>>();
        // Messages published while disconnected wait here and go out after the next connect.
        private readonly ConcurrentQueue<MqttApplicationMessage> pendingMessages = new ConcurrentQueue<MqttApplicationMessage>();
        /// <summary>
        /// Cancellation source of the current connect loop. Each Start replaces it, and Start, Stop
        /// and Dispose cancel it.
        /// </summary>
        private CancellationTokenSource? reconnect;


        public MqttConnectionService(
            ILoggerFactory loggerFactory,
            IMqttConnectionString connectionString,
            MqttClientFactory mqttFactory,
            IMessageParser messageParser,
            IMessageFormatter messageFormatter,
            IMqttMessageCache messageCache)
        {
            this.connectionString = connectionString;
            this.messageParser = messageParser;
            this.messageFormatter = messageFormatter;
            this.messageCache = messageCache;

            logger = loggerFactory.CreateLogger<MqttConnectionService>(this);

            client = mqttFactory.CreateMqttClient();
            // The wrapper hands the client's async event a completed task, so all routing of a
            // received message runs synchronously inside the client's callback.
            client.ApplicationMessageReceivedAsync += args => { OnMessageReceived(args); return Task.CompletedTask; };
            // The connect and disconnect events drive resubscription, the flushing of the pending
            // queue and the ConnectivityChanged event.
            client.ConnectedAsync += HandleConnectedAsync;
            client.DisconnectedAsync += HandleDisconnectedAsync;
        }

        public bool IsConnected => client.IsConnected;
        public event EventHandler<MqttConnectivityEventArgs>? ConnectivityChanged;

        /// <summary>
        /// Returns at once without waiting for a connection. A second call cancels the earlier loop
        /// before starting a new one, so at most one loop keeps retrying.
        /// </summary>
        public Task Start(CancellationToken cancellationToken = default)
        {
            EnsureUndisposed();
            reconnect?.Cancel();
            reconnect = new CancellationTokenSource();
            _ = KeepConnected(reconnect.Token);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Connects, and reconnects 5 seconds after a lost connection or a failed attempt, until Stop.
        /// </summary>
        private async Task KeepConnected(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // The loop also wakes every five seconds while connected, so after a lost
                    // connection the next attempt comes at the next five-second check, not at
                    // once.
                    if (!client.IsConnected)
                    {
                        await client.ConnectAsync(ClientOptions(), cancellationToken).ConfigureAwait(false);
                    }
                }
                catch (Exception exception) when (!cancellationToken.IsCancellationRequested)
                {
                    // Only failures that happen while the loop is still live are logged; an
                    // OperationCanceledException raised after cancellation falls into the empty
                    // branch below.
                    logger.LogDebug(exception, "connecting failed, retrying in 5 seconds");
                }
                catch (OperationCanceledException)
                {
                }
                // ContinueWith absorbs the cancellation that Delay raises, so Stop ends the wait
                // early and the while condition then ends the loop.
                await Task.Delay(TimeSpan.FromSeconds(5), cancellationToken).ContinueWith(_ => { }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Cancels the loop before disconnecting, so the normal disconnect is not undone by a new
        /// connect attempt.
        /// </summary>
        public Task Stop(CancellationToken cancellationToken = default)
        {
            EnsureUndisposed();
            reconnect?.Cancel();
            return client.DisconnectAsync();
        }

        /// <summary>
        /// The returned handle removes exactly the handler delegate created in this call, so
        /// several subscriptions to the same topic can be removed independently.
        /// </summary>
        public async Task<IAsyncDisposable> Subscribe<TTopic, TPayload>(ISubscriptionHandle<TTopic, TPayload> subscription) 
            where TTopic : ITopic, new()
        {
            EnsureUndisposed();

            var topic = new MqttTopicFilterBuilder()
                .WithTopic(Topic.Format(subscription.Topic))
                .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
                .Build();

            if (logger.IsEnabled(LogLevel.Trace))
            {
                logger.LogTrace("subscribing to topic {topic}", topic.Topic);
                LogSubscriptions();
            }

            // The key is the formatted topic string, so two topic objects that format to the same
            // string share one list and one client subscription.
            var subscriptions = subscriptionHandlers.GetOrAdd(topic.Topic, _ => new List<Func<MqttApplicationMessage, bool>>());

            Func<MqttApplicationMessage, bool> handler = message => HandleIncoming(message, subscription);
            bool shouldSubscribeToClient;
            // The empty check and the add happen under the same lock, so when two first
            // subscribers arrive at the same time only one of them subscribes the client.
            lock (subscriptions)
            {
                shouldSubscribeToClient = subscriptions.Count == 0;
                subscriptions.Add(handler);
            }
            // While disconnected, the client subscription is skipped here; HandleConnectedAsync
            // subscribes every topic that has handlers once a connection is made.
            if (shouldSubscribeToClient && client.IsConnected)
            {
                // first handler for this topic has arrived - need to subscribe to the client
                logger.LogDebug("subscribing to client for topic {topic}", subscription.Topic);
                await client.SubscribeAsync(topic).ConfigureAwait(false);
            }

            subscriptionHandlers[topic.Topic] = subscriptions;

            // we handle unhandled messages here on subscribe, so e.g. static data topics can be retrieved after
            // process startup
            HandleUnhandledMessages();

            logger.LogInformation("Subscribed to topic '{topic}'. There are currently {count} handlers for this topic.", subscription.Topic, subscriptions.Count);
            LogSubscriptions();

            return new SubscriptionDisposable<TTopic>(this, subscription.Topic, handler);
        }

        private void LogSubscriptions()
        {
            if (!logger.IsEnabled(LogLevel.Trace))
            {
                return;
            }
            logger.LogTrace("---- Current MQTT subscriptions ----");
            foreach (var kv in subscriptionHandlers)
            {
                logger.LogTrace("topic: {topic} --> {count}", kv.Key, kv.Value.Count);
            }
            logger.LogTrace("------------------------------------");
        }

        public Task Publish<TTopic, TPayload>(Message<TTopic, TPayload> message) where TTopic : ITopic, new()
            => Publish(messageFormatter.Format(message));

        /// <summary>
        /// Reverses Subscribe: removes the handler under the list lock and, if that leaves the
        /// topic with no handlers, unsubscribes the client from it. A topic with no entry changes
        /// nothing.
        /// </summary>
        private async Task Unsubscribe<TTopic>(TTopic topic, Func<MqttApplicationMessage, bool> handler)
            where TTopic : ITopic
        {
            string? formattedTopic = Topic.Format(topic);
            if (logger.IsEnabled(LogLevel.Trace))
            {
                logger.LogTrace($"unsubscribing from topic {topic}", formattedTopic);
                LogSubscriptions();
            }

            bool shouldUnsubscribeFromClient = false;
            if(subscriptionHandlers.TryGetValue(formattedTopic, out var subscriptions))
            {
                lock (subscriptions)
                {
                    subscriptions.Remove(handler);
                    shouldUnsubscribeFromClient = subscriptions.Count == 0;
                }

                subscriptionHandlers[formattedTopic] = subscriptions;

                logger.LogDebug("handler unsubscribed from topic {topic}. There are {count} handlers for this topic remaining", formattedTopic, subscriptions.Count);
            }

            if (shouldUnsubscribeFromClient)
            {
                logger.LogDebug("unsubscribing from client for topic {topic}", formattedTopic);
                await client.UnsubscribeAsync(formattedTopic).ConfigureAwait(false);
            }
            LogSubscriptions();
        }

        /// <summary>
        /// Takes an already formatted message. While disconnected it queues the message and returns
        /// a completed task, so a caller cannot tell a queued publish from a sent one.
        /// </summary>
        private Task Publish(MqttApplicationMessage message)
        {
            EnsureUndisposed();
            if (!client.IsConnected)
            {
                pendingMessages.Enqueue(message);
                return Task.CompletedTask;
            }
            // The payload is decoded as ASCII only for this log line, so bytes outside ASCII
            // appear as question marks.
            logger.LogDebug("publishing message with topic {topic} and payload {payload} and QoS {qos}",
                message.Topic, Encoding.ASCII.GetString(message.Payload), message.QualityOfServiceLevel);
            // A new message is built from only the topic, payload and QoS, so no other property of
            // the formatted message is passed on.
            return client
                .PublishAsync(new MqttApplicationMessageBuilder().WithTopic(message.Topic).WithPayload(message.Payload).WithQualityOfServiceLevel(message.QualityOfServiceLevel).Build())
                ;
        }

        private MqttClientOptions ClientOptions()
        {
            // CleanSession false asks the broker to keep this client id's session between
            // connections.
            return new MqttClientOptionsBuilder()
                    .WithClientId(connectionString.ClientId)
                    .WithTcpServer(connectionString.Server, connectionString.Port)
                    .WithTlsOptions(TlsParameters())
                    .WithCleanSession(false)
                    .Build();
        }

        /// <summary>
        /// A plain connection string gets TLS turned off. A TLS connection string gets TLS with its
        /// protocol version, plus a validation callback that accepts every server certificate when
        /// AllowUntrustedCertificates is set.
        /// </summary>
        private MqttClientTlsOptions TlsParameters()
        {
            if (!(connectionString is MqttTlsConnectionString tlsConnectionString))
            {
                return new MqttClientTlsOptions { UseTls = false, SslProtocol = System.Security.Authentication.SslProtocols.None };
            }
            if (tlsConnectionString.AllowUntrustedCertificates)
            {
                return new MqttClientTlsOptions
                {
                    UseTls = true,
                    SslProtocol = tlsConnectionString.SslProtocolVersion,
                    CertificateValidationHandler = _ => true
                };
            }
            return new MqttClientTlsOptions { UseTls = true, SslProtocol = tlsConnectionString.SslProtocolVersion };
        }

        [ExcludeFromCodeCoverage]
        private async Task HandleConnectedAsync(MqttClientConnectedEventArgs eventArgs)
        {
            logger.LogInformation("Successfully established connection");
            // The broker may have lost the session, so the topics with handlers are subscribed again.
            foreach (var topic in subscriptionHandlers.Where(kv => kv.Value.Count > 0).Select(kv => kv.Key).ToList())
            {
                await client.SubscribeAsync(topic, MqttQualityOfServiceLevel.AtLeastOnce).ConfigureAwait(false);
            }
            // Queued publishes go out only after the resubscriptions, in the order they were
            // queued; each one passes through Publish, which checks the connection again.
            while (pendingMessages.TryDequeue(out var pending))
            {
                await Publish(pending).ConfigureAwait(false);
            }
            // Reports CONNECTED only if the client is still connected after the flush; otherwise
            // it reports UNKNOWN.
            RaiseConnectivityChanged(new MqttConnectivityEventArgs(IsConnected ? MqttConnectionState.CONNECTED : MqttConnectionState.UNKNOWN));
        }

        [ExcludeFromCodeCoverage]
        private Task HandleDisconnectedAsync(MqttClientDisconnectedEventArgs eventArgs)
        {
            // Only a normal disconnection maps to DISCONNECTED; every other reason counts as
            // CONNECTION_LOST. Reconnecting is left to the KeepConnected loop.
            var reason = eventArgs.Reason == MqttClientDisconnectReason.NormalDisconnection
                ? MqttConnectionState.DISCONNECTED
                : MqttConnectionState.CONNECTION_LOST;

            if (reason == MqttConnectionState.DISCONNECTED)
            {
                logger.LogDebug("Connection closed normally");
            }
            else
            {
                logger.LogInformation("Lost connection: {reason}. Attempting to reconnect", eventArgs.Reason);
            }
            RaiseConnectivityChanged(new MqttConnectivityEventArgs(reason));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Subscribers run synchronously, on the thread that raised the client event.
        /// </summary>
        private void RaiseConnectivityChanged(MqttConnectivityEventArgs eventArgs)
        {
            ConnectivityChanged?.Invoke(this, eventArgs);
        }

        private void OnMessageReceived(MqttApplicationMessageReceivedEventArgs args)
        {
            logger.LogInformation(
                "message received for clientId {clientId} and with reason code {reasonCode}",
                args.ClientId,
                args.ReasonCode);
            HandleMessage(args.ApplicationMessage);
        }

        /// <summary>
        /// Replays each cached message through HandleMessage. A message that a handler now accepts
        /// is removed from the cache, and one that is still refused stays there.
        /// </summary>
        private void HandleUnhandledMessages()
        {
            var cachedMessages = messageCache.GetUnhandledMessages();
            foreach(var cachedMessage in cachedMessages)
            {
                logger.LogInformation("handling previously unhandled message for topic {Topic}", cachedMessage.Topic);
                HandleMessage(cachedMessage);
            }
        }

        /// <summary>
        /// Each handler list is copied under its lock before its handlers run, so a handler that
        /// subscribes or unsubscribes does not change the set being run.
        /// </summary>
        private void HandleMessage(MqttApplicationMessage message)
        {
            logger.LogTrace("received message for topic {topic}", message.Topic);

            var messageHandlers = subscriptionHandlers
                .Where(keyValue => CanHandleTopic(keyValue.Key, message.Topic))
                .SelectMany(keyValue => { lock (keyValue.Value) { return keyValue.Value.ToArray(); } });

            bool isAnyHandlerSubscribed = false;
            foreach (var handler in messageHandlers)
            {
                if (handler(message)) // returns false if the handler can't deserialize the message
                {
                    isAnyHandlerSubscribed = true;
                }
            }

            // Example: a message for topic a/b that no handler parses is stored under a/b,
            // replacing any earlier one. When a handler later accepts an a/b message, the stored
            // one is removed.
            if(!isAnyHandlerSubscribed)
            {
                messageCache.AddUnhandledMessage(message);
            } 
            else
            {
                messageCache.RemoveUnhandledMessage(message.Topic);
            }
        }

        /// <summary>
        /// Exact topics match ignoring case. Any subscribed topic containing + or # counts as
        /// matching every message topic; for example x/+ matches y/z. Each handler's parser then
        /// decides whether it can read the message.
        /// </summary>
        private static bool CanHandleTopic(string subscribedTopic, string messageTopic)
        {
            return string.Equals(subscribedTopic, messageTopic, StringComparison.OrdinalIgnoreCase)
                || subscribedTopic.Contains("+", StringComparison.OrdinalIgnoreCase) // single-level wildcard in the subscribed topic
                || subscribedTopic.Contains("#", StringComparison.OrdinalIgnoreCase); // multi-level wildcard in the subscribed topic
        }

        /// <summary>
        /// Returns false when the parser rejects the message for this subscription's topic and
        /// payload types, so the message counts as unhandled unless another handler accepts it.
        /// Otherwise the subscription's own result decides.
        /// </summary>
        private bool HandleIncoming<TTopic, TPayload>(
            MqttApplicationMessage rawMessage, 
            ISubscriptionHandle<TTopic, TPayload> subscription) 
            where TTopic : ITopic, new()
        {
            if(messageParser.TryParse<TTopic,TPayload>(rawMessage, out var message) is false)
            {
                return false;
            }

            logger.LogInformation(
                "handling incoming message with topic {topic}, QoS {qos} and payload {message} of type {type}",
                rawMessage.Topic,
                rawMessage.QualityOfServiceLevel,
                Encoding.ASCII.GetString(rawMessage.Payload),
                typeof(TPayload).Name);

            return subscription.Handle(message);
        }

        /// <summary>
        /// Ties one Subscribe call to its removal. Disposal with disposing set runs Unsubscribe for
        /// that call's handler; with disposing false it only returns a completed ValueTask.
        /// </summary>
        private sealed class SubscriptionDisposable<TTopic> : SafeAsyncDisposable where TTopic:ITopic
        {
            private readonly MqttConnectionService service;
            private readonly TTopic topic;
            private readonly Func<MqttApplicationMessage, bool> handler;

            public SubscriptionDisposable(MqttConnectionService service, TTopic topic, Func<MqttApplicationMessage, bool> handler)
            {
                this.service = service;
                this.topic = topic;
                this.handler = handler;
            }
            protected override ValueTask DisposeAsync(bool disposing)
            {
                if(disposing)
                {
                    return new ValueTask(service.Unsubscribe(topic, handler));
                }
                return new ValueTask();
            }
        }

        /// <summary>
        /// Cancels the connect loop before disposing the client, so the loop does not go on trying
        /// to connect a disposed client.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            reconnect?.Cancel();
            client.Dispose();
        }
    }
}
