/*
 * Card header that exposes how far the content below should overlap it, based on its bottom-left
 * corner radius.
 */
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    public partial class HeaderCard : Card
    {
        public double OptimalContentOverlap
        {
            get
            {
                // On iOS the overlap is a third of the radius, so a radius of 24 gives 8.
                if (Device.RuntimePlatform == Device.iOS)
                    return (CornerRadius.BottomLeft / 3);
                return CornerRadius.BottomLeft;
            }
        }

        public HeaderCard()
        {
            InitializeComponent();
        }
    }
}
