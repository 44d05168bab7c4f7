using System;

namespace Selviria.IoM.AppFramework.Core.Timers
{
    /// <summary>
    /// The system clock.
    /// </summary>
    public sealed class DateTimeOffsetTimeSource : ITimeSource
    {
        public DateTimeOffset UtcNow => DateTimeOffset.UtcNow;
    }
}
