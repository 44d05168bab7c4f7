/*
 * Declares a source of the current UTC time as a DateTimeOffset.
 */
using System;

namespace Selviria.IoM.AppFramework.Core.Timers
{
    public interface ITimeSource
    {
        public DateTimeOffset UtcNow { get; }
    }
}
