/*
 * Reports GOOD while any connection in the repository has an IConnected target and UNKNOWN
 * otherwise, never a level in between. It registers itself as the observer of a
 * ConnectionObservable over the repository, and each connected or not-connected notification
 * raises CurrentQualityChanged before the base handling runs. Disposing disposes that observable.
 */
using Selviria.IoM.AppFramework.BLE.Connection;
using System;
using System.Linq;

namespace Selviria.IoM.AppFramework.BLE.QualitySources
{
    internal class ConnectedQualitySource : ConnectionObserver, IConnectionQualitySource
    {
        private readonly IConnectionReferenceCollection connections;
        private readonly ConnectionObservable connectionObserver;

        public event EventHandler CurrentQualityChanged;

        public QualityLevel CurrentQuality
        {
            get
            {
                // This is evaluated on every read, so an empty collection, or one with no
                // connected target, gives UNKNOWN.
                if (!connections.Any(c => c.Target is IConnected))
                {
                    return QualityLevel.UNKNOWN;
                }

                return QualityLevel.GOOD;
            }
        }

        public ConnectedQualitySource(IConnectionReferenceRepository connectionRepository)
        {
            this.connections = connectionRepository.Connections;
            this.connectionObserver = new ConnectionObservable(connectionRepository, this);
        }

        public override void OnConnected(IConnectionReference reference, IConnected connected)
        {
            this.RaiseSourceChanged();

            base.OnConnected(reference, connected);
        }

        protected override void OnNotConnected(IConnectionReference reference)
        {
            RaiseSourceChanged();

            base.OnNotConnected(reference);
        }

        /// <summary>
        /// This is also callable from elsewhere in the assembly, not only from the two connection
        /// hooks.
        /// </summary>
        internal void RaiseSourceChanged()
        {
            this.CurrentQualityChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            this.connectionObserver.Dispose();
        }
    }
}
