using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Selviria.IoM.AppFramework.Core;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.Skia;

/// <summary>
/// Adapter for graphical processing of content via skia into a surface, implemented via <see cref="SKGLView"/>.
/// </summary>
public class GLSurfaceAdapter : SafeDisposable, ISurfaceAdapter
{
    private readonly SKGLView _view;
    private readonly ICanvasPainter _painter;

    /// <summary>
    /// Initializes a new instance of the <see cref="GLSurfaceAdapter"/> class.
    /// </summary>
    /// <param name="view">The canvas view used.</param>
    /// <param name="painter">The painter used to paint the surface.</param>
    public GLSurfaceAdapter(SKGLView view, ICanvasPainter painter)
    {
        _view = view;
        _painter = painter;

        // The view keeps a reference to this adapter through this handler until Dispose removes
        // it.
        _view.PaintSurface += OnCanvasViewPaintSurface;
    }

    /// <inheritdoc/>
    public View View => _view;

    /// <inheritdoc/>
    public void InvalidateSurface()
    {
        // No redraw is requested after disposal, because the handler is already detached.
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

    private void OnCanvasViewPaintSurface(object? sender, SKPaintGLSurfaceEventArgs e)
    {
        // The GL view takes its size from the backend render target and not from an image info.
        _painter.PaintSurface(e.Surface, e.BackendRenderTarget.Size);
    }
}
