/*
 * Collects debug messages from any thread in a concurrent queue and releases them to the cyclic
 * sender as one of its providers.
 */
using Nito.AsyncEx;
using System.Collections.Concurrent;
using System.Collections.Generic;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Services
{
    public class DebugMessageService : IDebugMessageService, ICyclicMessageProvider
    {
        private readonly ConcurrentQueue<IDebugMessage> _pendingMessages = new ConcurrentQueue<IDebugMessage>();

        public void Enqueue(IDebugMessage message)
        {
            _pendingMessages.Enqueue(message);
        }

        public IEnumerable<IMessage> CreateMessages()
        {
            // Draining dequeues each message, so each one is yielded only once. An empty queue
            // yields nothing, and messages enqueued while draining may join the same cycle.
            while (_pendingMessages.TryDequeue(out var message))
            {
                yield return message;
            }
        }
    }
}
