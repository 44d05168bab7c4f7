/*
 * Base observer whose callbacks do nothing by default, except that the connecting, disconnecting,
 * disconnected and destroyed notifications all forward to OnNotConnected. A subclass can therefore
 * override only OnConnected and OnNotConnected to track whether a reference is connected.
 */
using Selviria.IoM.AppFramework.Core;

namespace Selviria.IoM.AppFramework.BLE.Connection
{
    public abstract class ConnectionObserver : SafeDisposable, IConnectionObserver
    {
        public virtual void OnConnected(IConnectionReference reference, IConnected connected) { }
        protected virtual void OnNotConnected(IConnectionReference reference) { }
        public virtual void OnConnecting(IConnectionReference reference, IConnecting connecting)
            => OnNotConnected(reference);
        public virtual void OnDisconnecting(IConnectionReference reference, IDisconnecting disconnecting)
            => OnNotConnected(reference);
        public virtual void OnDisconnected(IConnectionReference reference, IDisconnected disconnected)
            => OnNotConnected(reference);
        public virtual void OnDestroyed(IConnectionReference reference)
            => OnNotConnected(reference);
        /// <summary>
        /// Holds nothing of its own to release.
        /// </summary>
        protected override void Dispose(bool disposing) { }
    }
}
