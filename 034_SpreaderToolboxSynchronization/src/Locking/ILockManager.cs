/*
 * Acquires a lock for an Identifiable asynchronously and cancellably, and raises Changed events
 * carrying LockEventArgs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Locking
{
    public interface ILockManager
    {
        Task<ILock> Acquire(Identifiable obj, CancellationToken cancellationToken = default);

        event EventHandler<LockEventArgs> Changed;
    }
}
