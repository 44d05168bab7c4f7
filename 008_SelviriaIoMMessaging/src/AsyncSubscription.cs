/*
 * Wraps a Func<T, Task> so the hub can keep it in a list of IAsyncInvokable<IMessage> and call it
 * with any message, checking at call time that the message is a T. Equality and hashing defer to
 * the wrapped delegate.
 */
using System;
using System.Threading.Tasks;

namespace Selviria.IoM.Messaging
{
    internal struct AsyncSubscription<T> : IAsyncInvokable<IMessage>
    {
        public AsyncSubscription(Func<T, Task> callback)
        {
            this.callback = callback;
        }

        public Task Invoke(T param)
        {
            return callback(param);
        }

        public Task Invoke(IMessage param)
        {
            // A message whose runtime type is T or derives from T passes; any other type throws
            // rather than being skipped.
            if (param is T typedParam) return Invoke(typedParam);
            
            throw new InvalidOperationException($"Can't use parameter of type {param.GetType().FullName} to invoke a subscription accepting a parameter of type {typeof(T).FullName}");
        }

        public bool Equals(AsyncSubscription<T> other)
        {
            // Delegate equality compares target and method, so two wrappers around the same method
            // on the same instance are equal.
            return callback.Equals(other.callback);
        }

        public override bool Equals(object obj)
        {
            return obj is AsyncSubscription<T> other && Equals(other);
        }

        public static bool operator ==(AsyncSubscription<T> a, AsyncSubscription<T> b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(AsyncSubscription<T> a, AsyncSubscription<T> b)
        {
            return !a.Equals(b);
        }

        public override int GetHashCode()
        {
            return callback.GetHashCode();
        }
        
        private readonly Func<T, Task> callback;
    }
}
