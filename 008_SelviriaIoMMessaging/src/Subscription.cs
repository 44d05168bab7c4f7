/*
 * Synchronous twin of AsyncSubscription: wraps an Action<T> as an IInvokable<IMessage>, checks
 * each incoming message is a T before calling the callback, and compares by the wrapped delegate.
 */
using System;

namespace Selviria.IoM.Messaging
{
    internal struct Subscription<T> : IInvokable<IMessage>
    {
        public Subscription(Action<T> callback)
        {
            this.callback = callback;
        }

        public void Invoke(T param)
        {
            callback(param);
        }

        public void Invoke(IMessage param)
        {
            // A message the hub routes under key T is always a T, so the check passes there; any
            // other type throws rather than being ignored.
            if (param is T typedParam)
            {
                Invoke(typedParam);
                return;
            }
            
            throw new InvalidOperationException($"Can't use parameter of type {param.GetType().FullName} to invoke a subscription accepting a parameter of type {typeof(T).FullName}");
        }

        public bool Equals(Subscription<T> other)
        {
            return callback.Equals(other.callback);
        }

        public override bool Equals(object obj)
        {
            return obj is Subscription<T> other && Equals(other);
        }

        public static bool operator ==(Subscription<T> a, Subscription<T> b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Subscription<T> a, Subscription<T> b)
        {
            return !a.Equals(b);
        }

        public override int GetHashCode()
        {
            // Equal subscriptions share a hash because equal delegates hash equally.
            return callback.GetHashCode();
        }
        
        private readonly Action<T> callback;
    }
}
