/*
 * Label subclass that adds no behaviour and differs from Label only by type.
 */
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI
{
    public class LongLabel : Label
    {
        public LongLabel()
        {
        }

    }
}
