/*
 * A card variant with no margin, a white background and square corners.
 */
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
	public class BottomStickyCard : Card
	{
		public BottomStickyCard()
		{
			Margin = 0;
			BackgroundColor = Color.White;
			CornerRadius = 0;
		}
	}
}
