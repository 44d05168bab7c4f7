/*
 * An empty Xamarin.Forms view that adds no members or drawing.
 */
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    public class Spacer : View
    {
        public Spacer()
        {
        }
    }
}
