using System.Collections.Generic;
using System.Linq;
using Selviria.IoM.ProductDatabase.Participants;

namespace Selviria.IoM.ProductDatabase.Protocol.Routing
{
    /// <summary>
    /// Hands an incoming message to the first taker: a wait registered for its multiplexer, then the
    /// participant's own handling, then the handlers added to the router.
    /// </summary>
    internal abstract class MessageRouter : IMessageRouter
    {
        private readonly List<IMessageHandler> handlers = new();

        protected MessageRouter(IParticipantInfoService participantInfoService)
        {
            ParticipantInfoService = participantInfoService;
        }

        protected IParticipantInfoService ParticipantInfoService { get; }

        public bool Handle<T>(IMessageContext<T> context, Multiplexer multiplexer, T message)
        {
            // Waits come first, so a response a caller awaits is never taken by a handler. Only
            // one matching wait is fulfilled per message.
            if (context.ExpectedMessages.TryFulfill(expectation => expectation.Multiplexer == multiplexer, out var expected))
            {
                expected.Arrived(message);
                return true;
            }

            // The participant's own handling goes before any added handler.
            if (HandleOwn(context, multiplexer, message))
            {
                return true;
            }

            IMessageHandler[] added;
            lock (handlers)
            {
                // The snapshot is taken under the lock and the handlers run outside it. A handler
                // may then add or remove handlers without breaking the enumeration.
                added = handlers.ToArray();
            }

            // Any stops at the first handler that returns true. False means no one took the
            // message.
            return added.Any(handler => handler.Handle(context, multiplexer, message));
        }

        protected abstract bool HandleOwn<T>(IMessageContext<T> context, Multiplexer multiplexer, T message);

        public void Add(IMessageHandler item)
        {
            lock (handlers)
            {
                handlers.Add(item);
            }
        }

        public bool Contains(IMessageHandler item)
        {
            lock (handlers)
            {
                return handlers.Contains(item);
            }
        }

        public bool Remove(IMessageHandler item)
        {
            lock (handlers)
            {
                return handlers.Remove(item);
            }
        }
    }
}
