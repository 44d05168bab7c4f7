/*
 * Factory methods that build subscription handles while the concrete classes stay internal. Relay
 * handles pass each message to a delegate, and awaitable handles complete a task with a single
 * payload. SubscriptionHandle<TPayload> forwards to the same awaitable factories, but callers name
 * only the payload type and the topic type is inferred.
 */
using System;
using System.Threading;

namespace SpreaderToolbox.MQTT.Subscriptions
{
    public static class SubscriptionHandle
    {
        public static ISubscriptionHandle<TTopic, TPayload> Relay<TTopic, TPayload>(
            TTopic topic,
            Func<Message<TTopic, TPayload>, bool> handler
        ) where TTopic : ITopic, new()
            => new RelaySubscriptionHandle<TTopic, TPayload>(topic, handler);

        /// <summary>
        /// Without a predicate, the first message handed to the handle completes it.
        /// </summary>
        public static IAwaitableSubscriptionHandle<TTopic, TPayload> Awaitable<TTopic, TPayload>(
            TTopic topic,
            CancellationToken cancellationToken = default
        ) where TTopic : ITopic, new()
            => new AwaitableSubscriptionHandle<TTopic, TPayload>(topic, cancellationToken);

        /// <summary>
        /// The predicate filters messages: rejected ones leave the task pending, so only a message
        /// the predicate accepts can complete it.
        /// </summary>
        public static IAwaitableSubscriptionHandle<TTopic, TPayload> Awaitable<TTopic, TPayload>(
            TTopic topic,
            Predicate<Message<TTopic, TPayload>> predicate,
            CancellationToken cancellationToken = default
        ) where TTopic : ITopic, new()
            => new AwaitableSubscriptionHandle<TTopic, TPayload>(topic, predicate, cancellationToken);
    }

    /// <summary>
    /// For example, SubscriptionHandle&lt;DiaryStatePayload&gt;.Awaitable(new DiaryStateTopic("s1",
    /// "d7")) infers TTopic as DiaryStateTopic, where the non-generic class needs both type
    /// arguments written out.
    /// </summary>
    public static class SubscriptionHandle<TPayload>
    {
        public static IAwaitableSubscriptionHandle<TTopic, TPayload> Awaitable<TTopic>(
            TTopic topic,
            CancellationToken cancellationToken = default
        ) where TTopic : ITopic, new()
            => SubscriptionHandle.Awaitable<TTopic, TPayload>(topic, cancellationToken);

        public static IAwaitableSubscriptionHandle<TTopic, TPayload> Awaitable<TTopic>(
            TTopic topic,
            Predicate<Message<TTopic, TPayload>> predicate,
            CancellationToken cancellationToken = default
        ) where TTopic : ITopic, new()
            => SubscriptionHandle.Awaitable<TTopic, TPayload>(topic, predicate, cancellationToken);
    }
}
