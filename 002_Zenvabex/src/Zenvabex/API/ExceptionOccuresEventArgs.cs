/*
 * Event data that carries one exception, set in the constructor and read-only to callers.
 */
using System;

namespace Zenvabex.API
{
    public class ExceptionOccuresEventArgs : EventArgs
    {
        public ExceptionOccuresEventArgs(Exception ex)
        {
            OccuredException = ex;
        }

        public Exception OccuredException { get; private set; }
    }
}
