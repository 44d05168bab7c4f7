using System;

namespace SpreaderToolbox.Synchronization.Locking
{
    /// <summary>
    /// A held lock from <see cref="ILockManager.Acquire"/>; disposing it releases the lock.
    /// </summary>
    public interface ILock : IDisposable
    {
    }
}
