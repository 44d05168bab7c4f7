using SkiaSharp;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.Skia;

public static class MonitoringVectorSkiaExtensions
{
    /// <summary>
    /// The angle on the horizontal axis and the width equivalent on the vertical one.
    /// </summary>
    public static SKPoint ToPoint(this MonitoringVector<ThrowingAngleEquivalent> vector)
        => new((float)vector.Angle, (float)vector.Width);
}
