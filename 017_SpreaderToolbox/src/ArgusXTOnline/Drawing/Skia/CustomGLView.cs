using SkiaSharp.Views.Forms;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.Skia;

/// <summary>
/// The hardware accelerated canvas of the diagrams: it paints only when a repaint is requested.
/// </summary>
public class CustomGLView : SKGLView
{
}
