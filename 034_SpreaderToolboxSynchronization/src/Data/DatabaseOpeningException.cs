using System;
using System.Collections.Generic;

namespace SpreaderToolbox.Synchronization.Data
{
    /// <summary>
    /// Database was unable to be opened
    /// </summary>
    public sealed class DatabaseOpeningException : AggregateException
    {
        /// <summary>
        /// Keeps every failure met while opening, not just the first, as inner exceptions.
        /// </summary>
        public DatabaseOpeningException(string message, IEnumerable<Exception> innerExceptions) : base(message, innerExceptions)
        {
        }
    }
}
