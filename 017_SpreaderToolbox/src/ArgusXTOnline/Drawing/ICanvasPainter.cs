using SkiaSharp;
using SpreaderToolbox.ArgusXTOnline.Drawing.Skia;

namespace SpreaderToolbox.ArgusXTOnline.Drawing;

/// <summary>
/// Paints onto the surface of a canvas view; <see cref="Surface"/> is the adapter of that view, used
/// to request a repaint.
/// </summary>
public interface ICanvasPainter
{
    bool UseHardwareAcceleratedView { get; }

    ISurfaceAdapter Surface { get; set; }

    void PaintSurface(SKSurface surface, SKSizeI size);
}
