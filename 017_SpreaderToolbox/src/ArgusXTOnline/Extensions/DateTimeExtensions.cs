/*
 * Converts a DateTime to UTC milliseconds since the Unix epoch, rounded to a whole millisecond;
 * 1.5 s past the epoch gives 1500.
 */
using System;

namespace SpreaderToolbox.ArgusXTOnline.Extensions
{
    public static class DateTimeExtensions
    {
        static readonly DateTime TIMESTAMP_BASE_DATE = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static ulong ToUnixTimestamp(this DateTime timestamp)
        {
            return (ulong) Math.Round(timestamp.ToUniversalTime().Subtract(TIMESTAMP_BASE_DATE).TotalMilliseconds);
        }
    }
}
