/*
 * A minimal push source. Observers join through Subscribe and receive each Notify value until
 * Complete or Fail, after which the set is cleared so later Notify calls reach no one. A lock on
 * the observer set guards it, and every broadcast iterates a copy taken under that lock, so
 * callbacks run outside the lock and may subscribe or unsubscribe without breaking the loop.
 * Because the set is a HashSet, subscribing the same observer twice stores it once, and disposing
 * either subscription removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selviria.IoM.AppFramework.Core;

namespace SpreaderToolbox.Synchronization.Rx {
    public sealed class Observable<T> : IObservable<T> {
        private readonly HashSet<IObserver<T>> observers = new HashSet<IObserver<T>>();

        public IDisposable Subscribe(IObserver<T> observer) {
            var sub = new Subscription(this, observer);

            lock (observers) {
                observers.Add(observer);
            }

            return sub;
        }

        public void Notify(T value) {
            foreach (var observer in SnapshotObservers()) {
                observer.OnNext(value);
            }
        }

        public void Complete() {
            foreach (var observer in SnapshotObservers()) {
                observer.OnCompleted();
            }

            lock (observers) {
                observers.Clear();
            }
        }

        public void Fail(Exception error) {
            foreach (var observer in SnapshotObservers()) {
                observer.OnError(error);
            }

            lock (observers) {
                observers.Clear();
            }
        }

        private IEnumerable<IObserver<T>> SnapshotObservers() {
            lock (observers) {
                return observers.ToArray();
            }
        }

        /// <summary>
        /// Disposal removes the observer under the owner's lock; on the non-disposing path it does
        /// nothing.
        /// </summary>
        private sealed class Subscription : SafeDisposable {
            private readonly Observable<T> observable;
            private readonly IObserver<T> observer;

            public Subscription(Observable<T> observable, IObserver<T> observer) {
                this.observable = observable;
                this.observer = observer;
            }

            protected override void Dispose(bool disposing) {
                if (!disposing) {
                    return;
                }

                lock (observable.observers) {
                    observable.observers.Remove(observer);
                }
            }
        }
    }
}
