/*
 * Handle that forwards each message to a delegate supplied by the caller and returns the
 * delegate's bool as its own result. It also exposes the topic filter it was built with.
 */
using System;

namespace SpreaderToolbox.MQTT.Subscriptions
{
    internal sealed class RelaySubscriptionHandle<TTopic, TPayload> : ISubscriptionHandle<TTopic, TPayload>
        where TTopic : ITopic, new()
    {
        private readonly Func<Message<TTopic, TPayload>, bool> handler;

        public TTopic Topic { get; }

        public RelaySubscriptionHandle(TTopic topicFilter, Func<Message<TTopic, TPayload>, bool> handler)
        {
            Topic = topicFilter;
            this.handler = handler;
        }

        public bool Handle(Message<TTopic, TPayload> message)
            => handler(message);
    }
}
