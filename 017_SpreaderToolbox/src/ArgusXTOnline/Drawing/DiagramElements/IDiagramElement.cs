using SkiaSharp;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.DiagramElements;

/// <summary>
/// One part of the diagram, drawn in diagram units onto a prepared canvas.
/// </summary>
public interface IDiagramElement
{
    void Draw(SKCanvas canvas, PaintingContext context);
}

/// <summary>
/// The colours and sizes of the diagram, by <see cref="StyleKey"/>.
/// </summary>
public interface IDiagramStyle
{
    SKColor Color(string key);

    float Size(string key);
}
