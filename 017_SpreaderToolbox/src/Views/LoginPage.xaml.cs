/*
 * Sizes the login page's speech-bubble graphic from the screen width and sets the welcome text's
 * margin by display density.
 */
using SpreaderToolbox.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : BaseContentPage
	{
		public LoginPage()
		{
			InitializeComponent();
			DisplayInfo info = DeviceDisplay.MainDisplayInfo;
			// Dividing pixels by density gives device-independent units, e.g. 1080 px at density 3
			// is 360, so the width is 295.
			int graphicWidth = (int)((info.Width / info.Density) * 0.8213);
			// Height keeps a fixed aspect ratio: 295 becomes 65.
			int graphicHeight = (int)(graphicWidth * 0.2207);
			speechBubble.HeightRequest = graphicHeight;
			speechBubble.WidthRequest = graphicWidth;

			// Thickness is a struct, so this copy must be assigned back below.
			Thickness thicknessWelcome = welcomeText.Margin;
			thicknessWelcome.Left = 15;

			if (info.Density >= 4)
			{
				thicknessWelcome.Top = 9;
			}
			else
			{
				thicknessWelcome.Top = 14;
			}

			welcomeText.Margin = thicknessWelcome;
		}
	}
}
