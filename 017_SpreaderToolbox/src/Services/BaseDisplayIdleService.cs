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
                // Later callers share this handle with no count, so one holder disposing it ends
                // idle prevention for all.
                if (currentHandle != null)
                {
                    return currentHandle;
                }
                // If DoAcquire throws, no handle is stored and the next call retries.
                DoAcquire();
                currentHandle = new DisplayIdleDisposable(this);
                return currentHandle;
            }
        }
        protected abstract void DoAcquire();
        protected abstract void DoRelease();

        private void Release()
        {
            lock (SYNC_ROOT)
            {
                DoRelease();
                currentHandle?.Dispose();
                // Clearing lets the next request call DoAcquire again.
                currentHandle = null;
            }
        }

        /// <summary>
        /// Static, so all instances share one lock.
        /// </summary>
        private readonly static object SYNC_ROOT = new object();
        private DisplayIdleDisposable currentHandle = null;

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
