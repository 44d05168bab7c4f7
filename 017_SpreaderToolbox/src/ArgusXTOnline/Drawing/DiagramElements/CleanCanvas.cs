using SkiaSharp;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.DiagramElements;

/// <summary>
/// Rule to draw an empty canvas, meaning nothing but clearing the canvas.
/// </summary>
public sealed class CleanCanvas : IDiagramElement
{
    public void Draw(SKCanvas canvas, PaintingContext context)
    {
        // Clear without a colour resets every pixel to transparent.
        canvas.Clear();
    }
}
