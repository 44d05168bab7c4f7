/*
 * Grants a tap lock on any ITapLock holder: acquiring sets the holder's TapLockVars to locked, and
 * releasing clears it. One static timestamp, shared by every holder, lets a locked holder be
 * acquired again after 30 seconds with no attempts.
 */
using System;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;

namespace SpreaderToolbox.Models.Intern
{
    public static class TapLockExtensions
    {
        /// <summary>
        /// Refreshed in the finally block on every attempt, whether it succeeds or fails, so the 30
        /// seconds count from the most recent attempt on any holder.
        /// </summary>
        private static DateTime _lastTappedTime = DateTime.Now;

        public static bool AcquireTapLock(this ITapLock obj)
        {
            try
            {
                // TapLockVars is a struct, so this is a copy, and changes to it take effect only
                // after it is assigned back.
                var tapLockVar = obj.TapLockVars;
                if (!tapLockVar.locked)
                {
                    if (tapLockVar.locked = true)
                    {
                        obj.TapLockVars = tapLockVar;
                        if (tapLockVar.locked)
                        {
                            return true;
                        }
                    }
                }
                // Fallback for a holder that is already locked: attempts at 0 s, 10 s and 45 s
                // return true, false, true, because 10 + 30 < 45.
                if(_lastTappedTime.AddSeconds(30) < DateTime.Now)
                {
                    return true;
                }
                return false;
            }
            finally
            {
                _lastTappedTime = DateTime.Now;
            }
        }

        public static void ReleaseTapLock(this ITapLock obj)
        {
            TapLockVars lockVars = obj.TapLockVars;
            lockVars.locked = false;
            obj.TapLockVars = lockVars;
        }
    }
    public struct TapLockVars
    {
        public bool locked { get; set; }
    }
}
