// Stands in for ImageCircle.Forms.Plugin.Abstractions.CircleImage (package not served): an image clipped to
// the circle (the ellipse, when not square) that fits its bounds.
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0 && height > 0)
                Clip = new EllipseGeometry(new Point(width / 2, height / 2), width / 2, height / 2);
        }
    }
}
