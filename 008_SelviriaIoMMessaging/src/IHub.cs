/*
 * Registers synchronous or task-returning callbacks for one message type T, keyed by that type.
 */
using System;
using System.Threading.Tasks;

namespace Selviria.IoM.Messaging
{
    public interface IHub
    {
        void Subscribe<T>(Action<T> callback)           where T : IMessage;
        void Subscribe<T>(Func<T, Task> callback)       where T : IMessage;
    }
}
