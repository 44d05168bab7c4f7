/*
 * Adapts up to three optional delegates to IObserver; any delegate left null turns its
 * notification into a no-op, so an observer built with only onNext ignores completion and errors.
 */
using System;

namespace SpreaderToolbox.Synchronization.Rx {
    public sealed class Observer<T> : IObserver<T> {
        private readonly Action<T>? onNext;
        private readonly Action? onCompleted;
        private readonly Action<Exception>? onError;

        public Observer(Action<T>? onNext = null, Action? onCompleted = null, Action<Exception>? onError = null) {
            this.onNext = onNext;
            this.onCompleted = onCompleted;
            this.onError = onError;
        }

        public void OnNext(T value) => onNext?.Invoke(value);

        public void OnCompleted() => onCompleted?.Invoke();

        public void OnError(Exception error) => onError?.Invoke(error);
    }
}
