using System;
using Selviria.IoM.AppFramework.Core;
using SkiaSharp;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.Skia;

/// <summary>
/// Extensions for <see cref="SKCanvas"/>.
/// </summary>
public static class SKCanvasExtensions
{
    /// <summary>
    /// Saves the state of the <paramref name="canvas"/> and disposes back to it.
    /// </summary>
    /// <remarks>The <paramref name="canvas"/> must NOT be disposed in the meantime.</remarks>
    /// <param name="canvas">The canvas to get the state from.</param>
    /// <returns>A disposable to dispose back to the state of the <paramref name="canvas"/> at the moment of the call.</returns>
    public static IDisposable NewState(this SKCanvas canvas)
    {
        // Save returns the count to restore to, so restoring also pops any saves pushed later and
        // left unrestored.
        var index = canvas.Save();
        return new StateRestorer(canvas, index);
    }

    /// <summary>
    /// Draws an arrow rotated by <paramref name="rotation"/> with <paramref name="paint"/> starting from the point <paramref name="origin"/>.
    /// </summary>
    /// <param name="canvas">The canvas to draw the arrow onto.</param>
    /// <param name="origin">The origin point for the arrow.</param>
    /// <param name="size">The size of the arrow.</param>
    /// <param name="rotation">The rotation of the arrow, from the top.</param>
    /// <param name="paint">The color settings and other options for the arrow.</param>
    public static void DrawArrow(this SKCanvas canvas, SKPoint origin, float size, float rotation, SKPaint paint)
    {
        // The previous state comes back even if drawing throws, so the rotation never leaks into
        // later draws.
        using (canvas.NewState())
        {
            // The rotation is about the origin and is applied before the path is built, so the
            // path is written unrotated. With size 10 the base runs from origin.Y-5 to origin.Y+5,
            // and the tip lies 10 units along +X.
            canvas.RotateDegrees(rotation, origin.X, origin.Y);

            using var path = new SKPath();
            path.MoveTo(origin);
            path.RMoveTo(0, -size / 2);
            path.RLineTo(size, size / 2);
            path.RLineTo(-size, size / 2);
            path.Close();

            canvas.DrawPath(path, paint);
        }
    }

    private class StateRestorer : SafeDisposable
    {
        private readonly SKCanvas _canvas;
        private readonly int _index;

        public StateRestorer(SKCanvas canvas, in int index)
        {
            _canvas = canvas;
            _index = index;
        }

        protected override void Dispose(bool disposing)
        {
            // This restores to the saved count, not one level back.
            _canvas.RestoreToCount(_index);
        }
    }
}
