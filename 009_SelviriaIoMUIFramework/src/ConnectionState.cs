/*
 * An immutable description of how a connection status is shown, made of an image, a colour and a
 * visibility flag, with three shared presets.
 */
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
	public sealed class ConnectionState : IConnectionState
	{
		/// <summary>
		/// None shows nothing: it has no image, a transparent colour and is not visible.
		/// </summary>
		public static IConnectionState None { get; } = new ConnectionState(null, Color.Transparent, false);
		public static IConnectionState Success { get; } = FromIconFont(Icons.CHECKED, Colors.Green);
		public static IConnectionState Error { get; } = FromIconFont(Icons.CLOSE, Colors.Error);

		public ConnectionState(ImageSource image, Color color, bool visible = true)
		{
			Visible = visible;
			Image = image;
			Color = color;
		}


		/// <summary>
		/// Builds a visible state whose glyph from the UIFrameworkIcons font is tinted with the
		/// same colour as the state itself.
		/// </summary>
		static ConnectionState FromIconFont(string glyph, Color color)
			=> new ConnectionState(new FontImageSource()
			{
				Glyph = glyph,
				Color = color,
				FontFamily = "UIFrameworkIcons",
			}, color);

		public ImageSource Image { get; }

		public Color Color { get; }

		public bool Visible { get; }
	}
}
