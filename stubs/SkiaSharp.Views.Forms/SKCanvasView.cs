// Stands in for SkiaSharp.Views.Forms SKCanvasView, SKGLView and their paint event args (package not served).
// With no screen here, each paint goes onto a raster SkiaSharp surface of the view's size (its laid-out size,
// else its size request); a view with no size yet is not painted. A paint runs when the view is sized and on
// each InvalidateSurface.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKPaintGLSurfaceEventArgs : EventArgs
    {
        public SKPaintGLSurfaceEventArgs(SKSurface surface, GRBackendRenderTarget renderTarget)
        {
            Surface = surface;
            BackendRenderTarget = renderTarget;
        }

        public SKSurface Surface { get; }

        public GRBackendRenderTarget BackendRenderTarget { get; }
    }

    public abstract class SKSurfaceView : View
    {
        bool painting;

        public void InvalidateSurface()
        {
            var width = (int)Math.Ceiling(Width > 0 ? Width : WidthRequest);
            var height = (int)Math.Ceiling(Height > 0 ? Height : HeightRequest);
            // A paint that resizes the view asks for another one; it is not nested in the running paint.
            if (painting || width <= 0 || height <= 0)
                return;

            var info = new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
            painting = true;
            try
            {
                using var surface = SKSurface.Create(info);
                Paint(surface, info);
                surface.Canvas.Flush();
            }
            finally
            {
                painting = false;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }

        private protected abstract void Paint(SKSurface surface, SKImageInfo info);
    }

    public class SKCanvasView : SKSurfaceView
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

        private protected override void Paint(SKSurface surface, SKImageInfo info) => OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
    }

    public class SKGLView : SKSurfaceView
    {
        public event EventHandler<SKPaintGLSurfaceEventArgs> PaintSurface;

        protected virtual void OnPaintSurface(SKPaintGLSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

        // No GL context here: the frame buffer is described by a render target of the surface's size.
        private protected override void Paint(SKSurface surface, SKImageInfo info)
        {
            using var renderTarget = new GRBackendRenderTarget(info.Width, info.Height, 0, 8, new GRGlFramebufferInfo(0, SKColorType.Rgba8888.ToGlSizedFormat()));
            OnPaintSurface(new SKPaintGLSurfaceEventArgs(surface, renderTarget));
        }
    }
}
