/*
 * Subscription handle whose task completes with the first accepted payload. Handle checks the
 * optional predicate, then tries to set the result. Only the first accepted message succeeds;
 * later calls return false, as do calls made after cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.MQTT.Subscriptions
{
    internal sealed class AwaitableSubscriptionHandle<TTopic, TPayload> : IAwaitableSubscriptionHandle<TTopic, TPayload>
        where TTopic : ITopic, new()
    {
        /// <summary>
        /// Continuations run asynchronously, so code awaiting Completion does not run inline inside
        /// whoever calls Handle.
        /// </summary>
        private readonly TaskCompletionSource<TPayload> completion
            = new TaskCompletionSource<TPayload>(TaskCreationOptions.RunContinuationsAsynchronously);

        private readonly System.Predicate<Message<TTopic, TPayload>> predicate;

        public TTopic Topic { get; }

        public Task<TPayload> Completion => completion.Task;

        public AwaitableSubscriptionHandle(TTopic topicFilter, CancellationToken cancellationToken = default)
        {
            Topic = topicFilter;
            // If the token is already cancelled, the callback runs at once and Completion starts
            // out cancelled.
            cancellationToken.Register(() => completion.TrySetCanceled());
        }

        public AwaitableSubscriptionHandle(
            TTopic topicFilter,
            System.Predicate<Message<TTopic, TPayload>> predicate,
            CancellationToken cancellationToken = default
        ) : this(topicFilter, cancellationToken)
        {
            this.predicate = predicate;
        }

        public bool Handle(Message<TTopic, TPayload> message)
        {
            // A null predicate, as the first constructor leaves it, accepts every message.
            if (predicate != null && !predicate(message))
            {
                return false;
            }

            return completion.TrySetResult(message.Payload);
        }
    }
}
