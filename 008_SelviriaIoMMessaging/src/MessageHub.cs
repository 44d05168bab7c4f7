/*
 * Routes published messages to callbacks registered under their exact message type, keeping
 * synchronous and task-returning subscribers in two dictionaries guarded by one lock. Publishing
 * copies both lists under the lock, runs each synchronous callback in order, then awaits each
 * async callback in turn. Generic publish overloads take the key from the static type T, the
 * others from the runtime type, so a message never reaches subscribers of its base type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

#nullable disable

namespace Selviria.IoM.Messaging
{
    public sealed class MessageHub : IHub, IMessagePublisher
    {
        public void Subscribe<T>(Action<T> callback) where T : IMessage
        {
            lock (lck)
            {
                if (!syncSubscriptions.TryGetValue(typeof(T), out var list))
                {
                    list = new List<IInvokable<IMessage>>();
                    syncSubscriptions[typeof(T)] = list;
                }

                // Duplicates are kept: subscribing the same delegate twice makes it run twice per
                // publish.
                list.Add(new Subscription<T>(callback));
            }
        }

        public void Subscribe<T>(Func<T, Task> callback) where T : IMessage
        {
            lock (lck)
            {
                if (!asyncSubscriptions.TryGetValue(typeof(T), out var list))
                {
                    list = new List<IAsyncInvokable<IMessage>>();
                    asyncSubscriptions[typeof(T)] = list;
                }

                list.Add(new AsyncSubscription<T>(callback));
            }
        }

        /// <summary>
        /// Returns as soon as an async callback yields; callers get no Task for completion or
        /// errors.
        /// </summary>
        public async void Publish(IMessage message)
        {
            await PublishAsync(message.GetType(), message).ConfigureAwait(false);
        }

        public async void Publish<T>(T message) where T : IMessage
        {
            // For example, Publish<IMessage>(m) looks up the IMessage key, not m's concrete type.
            await PublishAsync(typeof(T), message).ConfigureAwait(false);
        }

        public Task PublishAsync(IMessage message)
        {
            return PublishAsync(message.GetType(), message);
        }

        public Task PublishAsync<T>(T message) where T : IMessage
        {
            return PublishAsync(typeof(T), message);
        }

        private async Task PublishAsync(Type type, IMessage message)
        {
            List<IInvokable<IMessage>> syncList;
            List<IAsyncInvokable<IMessage>> asyncList;
            lock (lck)
            {
                syncSubscriptions.TryGetValue(type, out syncList);
                asyncSubscriptions.TryGetValue(type, out asyncList);
                // The copies let callbacks subscribe during dispatch without changing the list
                // being enumerated, and let the lock be released before any callback runs; new
                // subscribers take effect from the next publish.
                syncList = syncList == null ? null : new List<IInvokable<IMessage>>(syncList);
                asyncList = asyncList == null ? null : new List<IAsyncInvokable<IMessage>>(asyncList);
            }

            if (syncList != null) {
                foreach (var subscription in syncList)
                {
                    subscription.Invoke(message);
                }
            }

            if (asyncList != null) {
                foreach (var subscription in asyncList)
                {
                    // Awaiting one at a time keeps async callbacks from overlapping; an exception
                    // from any callback ends dispatch and skips the remaining subscribers.
                    await subscription.Invoke(message).ConfigureAwait(false);
                }
            }
        }

        private readonly object lck = new object();
        private readonly Dictionary<Type, List<IInvokable<IMessage>>> syncSubscriptions = new Dictionary<Type, List<IInvokable<IMessage>>>();
        private readonly Dictionary<Type, List<IAsyncInvokable<IMessage>>> asyncSubscriptions = new Dictionary<Type, List<IAsyncInvokable<IMessage>>>();
    }
}
