/*
 * Mirrors the connection state of each reference held in a repository to a set of observers. At
 * construction it hooks each current reference's TargetChanged event and reports its present
 * state. It then follows the repository's CollectionChanged event to hook references as they
 * arrive and to unhook them, with an OnDestroyed call, as they leave. State changes are routed by
 * type to the matching observer callback, and observers added later through Subscribe receive no
 * replay of current states.
 */
using Selviria.IoM.AppFramework.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selviria.IoM.AppFramework.BLE.Connection
{
    /// <summary>
    /// Observes a list of <see cref="IConnectionReference"/> objects via the <see cref="IConnectionObserver"/> interface.
    /// </summary>
    public sealed class ConnectionObservable : SafeDisposable
    {
        private readonly IConnectionReferenceRepository repository;
        /// <summary>
        /// A set, so subscribing the same observer twice has no effect and it is called once per
        /// event.
        /// </summary>
        private readonly HashSet<IConnectionObserver> observers = new();
        /// <summary>
        /// References currently subscribed to, one entry per subscription.
        /// </summary>
        private readonly List<IConnectionReference> observed = new();

        /// <summary>
        /// Passes an empty array when no observer is given, so the other constructor never
        /// enumerates a null sequence.
        /// </summary>
        public ConnectionObservable(IConnectionReferenceRepository connectionReferenceRepository, IConnectionObserver? initialObserver = null)
            : this(connectionReferenceRepository, initialObserver is null ? Array.Empty<IConnectionObserver>() : new[] { initialObserver })
        { }

        public ConnectionObservable(IConnectionReferenceRepository connectionReferenceRepository, IEnumerable<IConnectionObserver> initialObservers)
        {
            this.repository = connectionReferenceRepository;
            foreach(IConnectionObserver observer in initialObservers)
            {
                this.observers.Add(observer);
            }

            // Observers are stored first, so they receive the initial state of each reference
            // already in the repository.
            Observe(this.repository.Connections);
            this.repository.Connections.CollectionChanged += OnConnectionsChanged;
        }

        public void Subscribe(IConnectionObserver observer)
        {
            EnsureUndisposed();
            observers.Add(observer);
        }

        public void Unsubscribe(IConnectionObserver observer)
        {
            EnsureUndisposed();
            observers.Remove(observer);
        }

        protected override void Dispose(bool disposing)
        {
            // Observers are cleared before references are released, so disposal sends no
            // OnDestroyed calls; the ToList copy is needed because StopObserving removes entries
            // from observed inside its loop.
            observers.Clear();
            StopObserving(this.observed.ToList());
            this.repository.Connections.CollectionChanged -= OnConnectionsChanged;
        }

        private void OnConnectionsChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Events arriving after disposal are ignored.
            if (this.Disposed)
                return;

            IEnumerable<IConnectionReference> newItems = e.NewItems?.OfType<IConnectionReference>() ?? Array.Empty<IConnectionReference>();
            IEnumerable<IConnectionReference> oldItems = e.OldItems?.OfType<IConnectionReference>() ?? Array.Empty<IConnectionReference>();
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    Observe(newItems);
                    break;

                // A Reset usually carries no OldItems, so the tracked references are compared
                // with the current contents of the collection instead.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // Both queries are materialized with ToList first, since StopObserving and
                    // Observe change observed and would break a lazy enumeration over it.
                    StopObserving(observed.Where(r => !this.repository.Connections.Contains(r)).ToList());
                    Observe(this.repository.Connections.Where(r => !observed.Contains(r)).ToList());
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    StopObserving(oldItems);
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    // The new reference is reported before the old one is destroyed, so observers
                    // hear of the replacement's state first.
                    Observe(newItems);
                    StopObserving(oldItems);
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    // A move changes only position, not membership, so nothing is done.
                    break;
            }
        }

        private void Observe(IEnumerable<IConnectionReference> references)
        {
            foreach(IConnectionReference reference in references)
            {
                reference.TargetChanged += OnConnectionTargetChanged;
                observed.Add(reference);
                InformObservers(reference, reference.Target);
            }
        }

        private void StopObserving(IEnumerable<IConnectionReference> references)
        {
            foreach(IConnectionReference reference in references)
            {
                reference.TargetChanged -= OnConnectionTargetChanged;
                // List.Remove drops a single matching entry, balancing one Observe call.
                observed.Remove(reference);
                ForeachObserver(o => o.OnDestroyed(reference));
            }
        }

        private void OnConnectionTargetChanged(object? sender, ConnectionStateEventArgs e)
        {
            if (this.Disposed)
                return;

            // Relies on the event being raised with the reference itself as sender.
            IConnectionReference reference = (IConnectionReference)sender!;
            IConnectionState connectionState = e.ConnectionState;
            InformObservers(reference, connectionState);
        }

        private void InformObservers(IConnectionReference reference, IConnectionState? state)
        {
            // A null or unrecognized state reaches no observer; if a state matches several
            // interfaces, the first case in this order wins.
            switch(state)
            {
                case IConnected c: ForeachObserver(o => o.OnConnected(reference, c)); break;
                case IConnecting c: ForeachObserver(o => o.OnConnecting(reference, c)); break;
                case IDisconnecting c: ForeachObserver(o => o.OnDisconnecting(reference, c)); break;
                case IDisconnected c: ForeachObserver(o => o.OnDisconnected(reference, c)); break;
            }
        }

        private void ForeachObserver(Action<IConnectionObserver> callback)
        {
            // Iterates the live set, so a callback that calls Subscribe or Unsubscribe modifies it
            // mid-enumeration and HashSet throws InvalidOperationException.
            foreach(IConnectionObserver observer in observers)
            {
                callback(observer);
            }
        }
    }
}
