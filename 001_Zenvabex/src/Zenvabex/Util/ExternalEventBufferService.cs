/*
 * Queues events from any thread and hands them to the single action registered for each event's
 * sender type. They are handled one at a time in posting order. Posting goes into a BufferBlock
 * linked to an ActionBlock with default options, so processing runs on the dataflow side rather
 * than on the caller's thread.
 */
using Zenvabex.API;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks.Dataflow;

namespace Zenvabex.Util
{
    public class ExternalEventBufferService : IExternalEventBufferService
    {
        private IErrorProvider errorProvider;
        private ConcurrentDictionary<Type, Action<BufferedEvent>> messageProcessionActions;
        private ActionBlock<BufferedEvent> receiveActionBlock;
        private BufferBlock<BufferedEvent> receiveQueue;

        public ExternalEventBufferService(IErrorProvider errorProvider)
        {
            this.errorProvider = errorProvider;
            messageProcessionActions = new ConcurrentDictionary<Type, Action<BufferedEvent>>();
            receiveQueue = new BufferBlock<BufferedEvent>();
            receiveActionBlock = new ActionBlock<BufferedEvent>(MessageReceived);
            receiveQueue.LinkTo(receiveActionBlock);
        }

        public void ProvideBufferedEvent(BufferedEvent bufferedMessage)
        {
            receiveQueue.Post(bufferedMessage);
        }

        public bool RegisterProcessingAction(Type senderType, Action<BufferedEvent> processingAction)
        {
            // Only one action is kept per sender type: a second registration for the same type
            // returns false and keeps the first.
            return messageProcessionActions.TryAdd(senderType, processingAction);
        }

        public bool UnregisterAction(Type senderType)
        {
            return messageProcessionActions.TryRemove(senderType, out _);
        }

        private void MessageReceived(BufferedEvent messageObj)
        {
            try
            {
                // Events whose sender type has no registered action are dropped without notice.
                if (messageProcessionActions.TryGetValue(messageObj.SenderType, out var processingAction))
                {
                    processingAction.Invoke(messageObj);
                }
            }
            catch (Exception ex)
            {
                // Reporting the exception instead of rethrowing keeps the ActionBlock from
                // faulting, which would stop processing of every later event.
                errorProvider.Provide(ex);
            }
        }
    }
}
