using Selviria.IoM.AppFramework.Core;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.Skia;

/// <summary>
/// Adapter for graphical processing of content via skia into a surface, implemented via <see cref="SKCanvasView"/>.
/// </summary>
/// <remarks>Drawing using <see cref="SKCanvasView"/> is done on the UI thread and only when the UI is visible.</remarks>
public class CanvasSurfaceAdapter : SafeDisposable, ISurfaceAdapter
{
    private readonly SKCanvasView _view;
    private readonly ICanvasPainter _painter;

    /// <summary>
    /// Initializes a new instance of the <see cref="CanvasSurfaceAdapter"/> class.
    /// </summary>
    /// <param name="view">The canvas view used.</param>
    /// <param name="painter">The painter used to paint the surface.</param>
    public CanvasSurfaceAdapter(SKCanvasView view, ICanvasPainter painter)
    {
        _view = view;
        _painter = painter;

        // The view's event keeps a reference to this adapter and its painter until Dispose
        // detaches the handler.
        _view.PaintSurface += OnCanvasViewPaintSurface;
    }

    /// <inheritdoc/>
    public View View => _view;

    /// <inheritdoc/>
    public void InvalidateSurface()
    {
        // After disposal the paint handler is detached, so no redraw is requested.
        if (Disposed)
        {
            return;
        }

        _view.InvalidateSurface();
    }

    /// <inheritdoc/>
    protected override void Dispose(bool disposing)
    {
        _view.PaintSurface -= OnCanvasViewPaintSurface;
    }

    private void OnCanvasViewPaintSurface(object? sender, SKPaintSurfaceEventArgs e)
    {
        // The painter receives the pixel size of the surface being painted.
        _painter.PaintSurface(e.Surface, e.Info.Size);
    }
}
