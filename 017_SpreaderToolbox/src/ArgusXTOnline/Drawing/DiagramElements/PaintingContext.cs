using SkiaSharp;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.DiagramElements;

/// <summary>
/// The style and scale a diagram is drawn with. Sizes of the style are in pixels; <see cref="Ratio"/>
/// pixels make one diagram unit, so <see cref="Pixels"/> turns a style size into diagram units.
/// </summary>
public sealed class PaintingContext
{
    public PaintingContext(IDiagramStyle style, float zoom, float ratio)
    {
        Style = style;
        Zoom = zoom;
        Ratio = ratio;
    }

    public IDiagramStyle Style { get; }

    public float Zoom { get; }

    public float Ratio { get; }

    public float Pixels(string key) => Style.Size(key) / Ratio;

    public SKPaint Fill(string colorKey) => new() { IsAntialias = true, Style = SKPaintStyle.Fill, Color = Style.Color(colorKey) };

    public SKPaint Stroke(string colorKey) => new()
    {
        IsAntialias = true,
        Style = SKPaintStyle.Stroke,
        Color = Style.Color(colorKey),
        StrokeWidth = Pixels(StyleKey.CircleStrokeWidth)
    };

    public SKPaint DashedStroke(string colorKey, string dashLengthKey, string dashSpacingKey)
    {
        var paint = Stroke(colorKey);
        paint.PathEffect = SKPathEffect.CreateDash(new[] { Pixels(dashLengthKey), Pixels(dashSpacingKey) }, 0);
        return paint;
    }
}
