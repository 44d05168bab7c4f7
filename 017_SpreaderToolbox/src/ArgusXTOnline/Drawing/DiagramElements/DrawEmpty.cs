using SkiaSharp;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.DiagramElements;

/// <summary>
///     Decorator for any <see cref="IDiagramElement" />.
/// </summary>
public sealed class DrawEmpty : DrawDelegate
{
    /// <summary>
    ///     Constructs an instance of type <see cref="DrawEmpty" />.
    /// </summary>
    /// <param name="inner">
    ///     The inner <see cref="IDiagramElement" /> to decorate.
    /// </param>
    public DrawEmpty(IDiagramElement inner) : base(inner) { }
}
