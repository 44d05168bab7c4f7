using System;

namespace Selviria.IoM.AppFramework.BLE.Rx
{
    /// <summary>
    /// An <see cref="IObserver{T}"/> implementation that allows creation of observers in a functional way without deriving
    /// classes in the calling code.
    /// </summary>
    /// <typeparam name="T">The type of objects along which this observer observes.</typeparam>
    internal sealed class Observer<T> : IObserver<T>
    {
        private readonly Action<T> onNext;
        private readonly Action onCompleted;
        private readonly Action<Exception> onError;

        /// <summary>
        /// Every callback is optional. A missing one turns that notification into a no-op, so an
        /// error with no onError handler is dropped without a trace.
        /// </summary>
        public Observer(Action<T> onNext = null, Action onCompleted = null, Action<Exception> onError = null)
        {
            this.onNext = onNext;
            this.onCompleted = onCompleted;
            this.onError = onError;
        }

        public void OnNext(T value)
        {
            onNext?.Invoke(value);
        }

        public void OnCompleted()
        {
            onCompleted?.Invoke();
        }

        public void OnError(Exception error)
        {
            onError?.Invoke(error);
        }
    }
}
