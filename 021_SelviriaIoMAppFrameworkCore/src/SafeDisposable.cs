using System;
using System.Threading;

namespace Selviria.IoM.AppFramework.Core
{
    /// <summary>
    /// Disposes exactly once, however often and from however many threads Dispose is called. A
    /// finalizer that runs before Dispose calls <see cref="Dispose(bool)"/> with false.
    /// </summary>
    public abstract class SafeDisposable : IDisposable
    {
        private int disposed;

        ~SafeDisposable()
        {
            if (Interlocked.Exchange(ref disposed, 1) == 0)
            {
                Dispose(false);
            }
        }

        /// <summary>
        /// True once Dispose has started.
        /// </summary>
        protected bool Disposed => Volatile.Read(ref disposed) != 0;

        public void Dispose()
        {
            if (Interlocked.Exchange(ref disposed, 1) != 0)
            {
                return;
            }

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <exception cref="ObjectDisposedException">This instance has been disposed.</exception>
        protected void EnsureUndisposed()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        /// <summary>
        /// Releases the resources; disposing is false when called from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
