using System;

namespace Zenvabex.Util
{
    /// <summary>
    /// Service for buffering events from a client of a type. The buffer is created through the constructor. The runtime of the
    /// instance of the insertion type calls ProvideBufferedEvent method in order to buffer the event.
    ///
    /// Buffers events in a FIFO manner.
    /// </summary>
    public interface IExternalEventBufferService
    {
        /// <summary>
        /// Tries to add a action to the service based on a given type paramter. The type paramater identifies
        /// the provider of messages that should be buffered and processed.
        /// </summary>
        /// <param name="senderType"></param>
        /// <param name="processingAction"></param>
        /// <returns>False if the senderType is registered already, true is succesfully registered.</returns>
        bool RegisterProcessingAction(Type senderType, Action<BufferedEvent> processingAction);

        /// <summary>
        /// Unregisters the sender from the list and stops event buffering for the sender.
        /// </summary>
        /// <param name="senderType"></param>
        /// <returns>True is the Key was found and the value was removed, false if not.</returns>
        bool UnregisterAction(Type senderType);

        /// <summary>
        /// Provides the bufferService with an event that will be buffered or processed at the right time. Always call this async,
        /// since the calling thread should not invoke a callback - it may create recursion and/or deadlock.
        /// </summary>
        /// <param name="bufferedEvent"></param>
        void ProvideBufferedEvent(BufferedEvent bufferedEvent);
    }
}
