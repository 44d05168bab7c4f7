/*
 * Gives async mutual exclusion for each object: Acquire looks up or creates one AsyncLock per
 * Identifiable key, awaits it and returns a Lock handle that holds the acquired lock. Disposing
 * that handle calls Release, which frees the underlying lock. The Changed event fires with true
 * after each acquisition and with false after each release. Entries are not removed from the
 * dictionary in this code.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Locking
{
    /// <summary>
    ///     Implements <see cref="ILockManager" />.
    /// </summary>
    internal sealed class LockManager : ILockManager
    {
        private readonly ILogger logger;
        /// <summary>
        /// Keys are matched by Identifiable equality, and GetOrAdd stores one value per key, so all
        /// callers for equal objects wait on the same AsyncLock.
        /// </summary>
        private readonly ConcurrentDictionary<Identifiable, AsyncLock> locks = new();

        /// <param name="logger">The logger factory.</param>
        public LockManager(ILoggerFactory logger)
        {
            this.logger = logger.CreateLogger("Lock");
        }

        /// <inheritdoc />
        public event EventHandler<LockEventArgs>? Changed;

        /// <inheritdoc />
        public async Task<ILock> Acquire(Identifiable obj, CancellationToken cancellationToken = default)
        {
            var stopwatch = Stopwatch.StartNew();

            this.logger.LogDebug($"Attempting to acquire lock for {obj}…");

            var asyncLock = this.locks.GetOrAdd(obj, _ => new AsyncLock());

            // If the token is cancelled while waiting, the exception propagates from here, so no
            // handle is returned and Changed is not raised.
            var acquiredLock = await asyncLock.LockAsync(cancellationToken).ConfigureAwait(false);

            stopwatch.Stop();

            this.logger.LogDebug($"Acquired lock for {obj} after {stopwatch.Elapsed}");

            RaiseChanged(obj, true);

            return new Lock(this, obj, acquiredLock);
        }

        private void Release(Lock handle)
        {
            this.logger.LogDebug($"Releasing lock for {handle.Instance}…");

            // The underlying lock is released before Changed fires with false.
            handle.UnderlyingLock.Dispose();

            RaiseChanged(handle.Instance, false);
        }

        private void RaiseChanged(Identifiable obj, bool acquired)
        {
            Changed?.Invoke(this, new LockEventArgs(obj, acquired));
        }

        /// <summary>
        ///     Implements <see cref="ILock" />.
        /// </summary>
        private sealed class Lock : SafeDisposable, ILock, IDisposable
        {
            public Lock(LockManager manager, Identifiable obj, IDisposable underlyingLock)
            {
                Manager = manager;
                Instance = obj;
                UnderlyingLock = underlyingLock;
            }

            public LockManager Manager { get; }

            public Identifiable Instance { get; }

            public IDisposable UnderlyingLock { get; }

            /// <summary>
            /// With disposing false, the handle was never disposed explicitly, so a leak warning is
            /// logged; the lock is released in both cases.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (!disposing)
                {
                    Manager.logger.LogWarning("A lock has leaked! Ensure you're disposing all lock instances as " +
                                              "soon as possible to release the lock");
                }

                Manager.Release(this);
            }
        }
    }
}
