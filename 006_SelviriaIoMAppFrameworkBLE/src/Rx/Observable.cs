/*
 * A minimal push source for observers. Observers live in a set guarded by a lock on that set.
 * Values, completion and errors are delivered to a snapshot taken under the lock, so callbacks run
 * outside the lock and may subscribe or unsubscribe without disturbing the delivery loop.
 * Disposing the returned subscription removes its observer.
 */
using Selviria.IoM.AppFramework.Core;

namespace Selviria.IoM.AppFramework.BLE.Rx
{
    internal sealed class Observable<T> : IObservable<T>
    {
        private sealed class Subscription : SafeDisposable
        {
            private readonly Observable<T> observable;
            private readonly IObserver<T> observer;

            public Subscription(Observable<T> observable, IObserver<T> observer)
            {
                this.observable = observable;
                this.observer = observer;
            }

            protected override void Dispose(bool disposing)
            {
                // Only an explicit dispose removes the observer; a call with disposing false does
                // nothing.
                if (!disposing)
                {
                    return;
                }

                lock (observable.observers)
                {
                    observable.observers.Remove(observer);
                }
            }
        }

        /// <summary>
        /// Because this is a set, subscribing the same observer twice keeps one entry and it
        /// receives each value once. Disposing either subscription removes that entry.
        /// </summary>
        private readonly HashSet<IObserver<T>> observers = new();

        public IDisposable Subscribe(IObserver<T> observer)
        {
            Subscription subscription = new(this, observer);
            lock (observers)
            {
                observers.Add(observer);
            }
            return subscription;
        }

        public void Notify(T value)
        {
            foreach (IObserver<T> observer in SnapshotObservers())
            {
                observer.OnNext(value);
            }
        }

        public void Complete()
        {
            foreach (IObserver<T> observer in SnapshotObservers())
            {
                observer.OnCompleted();
            }
            // Clearing after the notice means later Notify calls reach none of the completed
            // observers.
            lock (observers)
            {
                observers.Clear();
            }
        }

        public void Fail(Exception error)
        {
            foreach (IObserver<T> observer in SnapshotObservers())
            {
                observer.OnError(error);
            }
            lock (observers)
            {
                observers.Clear();
            }
        }

        private IEnumerable<IObserver<T>> SnapshotObservers()
        {
            lock (observers)
            {
                return observers.ToArray();
            }
        }
    }
}
