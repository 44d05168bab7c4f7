using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Core
{
    /// <summary>
    /// The asynchronous counterpart of <see cref="SafeDisposable"/>: DisposeAsync runs the
    /// disposal once; a finalizer that runs before it calls DisposeAsync(false).
    /// </summary>
    public abstract class SafeAsyncDisposable : IAsyncDisposable
    {
        private int disposed;

        ~SafeAsyncDisposable()
        {
            if (Interlocked.Exchange(ref disposed, 1) == 0)
            {
                _ = DisposeAsync(false);
            }
        }

        /// <summary>
        /// True once DisposeAsync has started.
        /// </summary>
        protected bool Disposed => Volatile.Read(ref disposed) != 0;

        public async ValueTask DisposeAsync()
        {
            if (Interlocked.Exchange(ref disposed, 1) != 0)
            {
                return;
            }

            GC.SuppressFinalize(this);
            await DisposeAsync(true).ConfigureAwait(false);
        }

        /// <exception cref="ObjectDisposedException">This instance has been disposed.</exception>
        protected void EnsureUndisposed()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        protected abstract ValueTask DisposeAsync(bool disposing);
    }
}
