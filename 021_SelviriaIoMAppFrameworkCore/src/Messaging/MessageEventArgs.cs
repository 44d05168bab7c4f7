using System;

namespace Selviria.IoM.AppFramework.Core.Messaging
{
    /// <summary>
    /// Carries one received message.
    /// </summary>
    public class MessageEventArgs<T> : EventArgs
    {
        public MessageEventArgs(T message) => Message = message;

        public T Message { get; }
    }
}
