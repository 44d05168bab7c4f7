/*
 * Wraps a drawing surface as a Xamarin.Forms View that callers can invalidate and must dispose.
 */
using System;
using Xamarin.Forms;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.Skia
{
    public interface ISurfaceAdapter: IDisposable
    {
        View View { get; }

        void InvalidateSurface();
    }
}
