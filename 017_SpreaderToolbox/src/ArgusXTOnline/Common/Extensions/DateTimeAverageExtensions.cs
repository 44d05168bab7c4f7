using System;

namespace SpreaderToolbox.ArgusXTOnline.Common.Extensions;

public static class DateTimeAverageExtensions
{
    /// <summary>
    /// The point in time halfway between both.
    /// </summary>
    public static DateTime AverageWith(this DateTime first, DateTime second)
        => first + TimeSpan.FromTicks((second - first).Ticks / 2);
}
