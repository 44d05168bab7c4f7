/*
 * Extension scaling metres per second by 3.6 to km/h, e.g. 10 m/s gives 36.
 */
namespace SpreaderToolbox.ArgusXTOnline.Common.Conversion;

public static class SpeedConversion
{
    /// <summary>
    /// 1 m/s is 3.6 km/h.
    /// </summary>
    public static float MetersPerSecondToKilometersPerHour(this float metersPerSecond) => metersPerSecond * 3.6f;
}
