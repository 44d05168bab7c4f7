/*
 * Describes a connection indicator as an image, a color and a visibility flag.
 */
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    public interface IConnectionState
    {
        ImageSource Image { get; }
        Color Color { get; }
        bool Visible { get; }
    }


}
