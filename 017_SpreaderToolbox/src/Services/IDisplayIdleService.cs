using System;

namespace SpreaderToolbox.Services
{
    /// <summary>
    /// This service prevents / allows screen timeout on Xamarin level, forwarding to platform specific implementations.
    /// See: https://developer.android.com/reference/android/view/WindowManager.LayoutParams#FLAG_KEEP_SCREEN_ON
    /// </summary>
    public interface IDisplayIdleService
    {
        /// <summary>
        /// This method locks display screen timeout in platform specific way.
        ///
        /// Mechanism is based on dispose pattern called 'IDisposable reference counting lock'. If a 'lock' e.g. is currently active
        /// future lock requests will not have any effect, since state does not change. Call dispose on each lock to unlock.
        /// As long as each lock is released, screen time out is active.
        /// </summary>
        /// <returns>IDisposable</returns>
        public IDisposable AcquireIdleLock();
    }
}
