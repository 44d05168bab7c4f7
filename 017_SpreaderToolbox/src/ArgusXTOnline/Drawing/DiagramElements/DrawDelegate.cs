using SkiaSharp;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.DiagramElements;

/// <summary>
///     An <see cref="IDiagramElement" /> that delegates drawing to another <see cref="IDiagramElement" />.
/// </summary>
public abstract class DrawDelegate : IDiagramElement
{
    /// <summary>
    /// Set once in the constructor and not null-checked. A subclass that does not override Draw,
    /// such as DrawEmpty, draws exactly as this element.
    /// </summary>
    private readonly IDiagramElement _inner;

    /// <summary>
    ///     Constructs an instance of type <see cref="DrawDelegate" />.
    /// </summary>
    /// <param name="inner">
    ///     The inner <see cref="IDiagramElement" />.
    /// </param>
    protected DrawDelegate(IDiagramElement inner) => _inner = inner;

    /// <inheritdoc />
    public virtual void Draw(SKCanvas canvas, PaintingContext context)
        => _inner.Draw(canvas, context);
}
