/*
 * Counts idle-lock handles, so a derived class's DoAcquire runs on the first acquire and DoRelease
 * runs when the count falls back to zero. Disposing any handle calls Release, which decrements the
 * count under the same lock.
 */
using System;
using Selviria.IoM.AppFramework.Core;

namespace SpreaderToolbox.Services
{
    public abstract class BaseDisplayIdleService : IDisplayIdleService
    {
        public IDisposable AcquireIdleLock()
        {
            lock (SYNC_ROOT)
            {
                // Later callers get their own handle and are counted, so idle prevention ends
                // only when the last holder disposes its handle.
                if (currentHandle != null)
                {
                    refCount++;
                    return new DisplayIdleDisposable(this);
                }
                DoAcquire();
                currentHandle = new DisplayIdleDisposable(this);
                refCount = 1;
                return currentHandle;
            }
        }
        protected abstract void DoAcquire();
        protected abstract void DoRelease();

        private void Release()
        {
            lock (SYNC_ROOT)
            {
                // With two handles out, the first disposal drops the count to 1 and returns, and
                // the second reaches 0 and releases. If disposing currentHandle below re-enters
                // Release, the count is already zero, so that call returns at once.
                if (refCount == 0 || --refCount > 0)
                {
                    return;
                }
                DoRelease();
                currentHandle?.Dispose();
                currentHandle = null;
            }
        }

        /// <summary>
        /// Static, so one lock orders acquires and releases across every instance.
        /// </summary>
        private readonly static object SYNC_ROOT = new object();
        private DisplayIdleDisposable currentHandle = null;
        private int refCount = 0;

        private class DisplayIdleDisposable : SafeDisposable
        {
            public DisplayIdleDisposable(BaseDisplayIdleService service)
            {
                this.service = service;
            }
            protected override void Dispose(bool disposing)
            {
                service.Release();
            }

            private readonly BaseDisplayIdleService service;
        }
    }
}
