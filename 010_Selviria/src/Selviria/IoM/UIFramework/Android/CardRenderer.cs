/*
 * Draws a Card as a native view. Its background is a rounded rectangle whose four corners take the
 * Card's corner radii and whose fill is the Card's background color. Native elevation comes from
 * the Android-specific elevation property. Elevation is set when an element is attached and again
 * when that property changes, and a corner radius change rebuilds the background. UpdateBackground
 * is overridden to do nothing, so only UpdateBackgroundColor sets the native background.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AWindowManagerFlags = Android.Views.WindowManagerFlags;

namespace Selviria.IoM.UIFramework.Android
{
	[Preserve]
	public class CardRenderer : VisualElementRenderer<Card>
	{
		public CardRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Card> e)
		{
			base.OnElementChanged(e);

			// When the element is removed (NewElement null), the view is left unchanged.
			if (e.NewElement != null)
			{
				UpdateElevation();
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == Xamarin.Forms.PlatformConfiguration.AndroidSpecific.VisualElement.ElevationProperty.PropertyName)
				UpdateElevation();

			if (e.PropertyName == Card.CornerRadiusProperty.PropertyName)
				UpdateBackgroundColor();

			base.OnElementPropertyChanged(sender, e);
		}

		protected override void UpdateBackgroundColor()
		{
			var cornerRadius = Element.CornerRadius;
			// RoundRectShape takes eight radii as x,y pairs in the order top-left, top-right,
			// bottom-right, bottom-left. Here the last two pairs are bottom-right then
			// bottom-left. Each value is converted from device-independent units to pixels.
			ShapeDrawable background = new ShapeDrawable(new RoundRectShape(
					new[]
					{
						Context.ToPixels(cornerRadius.TopLeft), Context.ToPixels(cornerRadius.TopLeft),
						Context.ToPixels(cornerRadius.TopRight), Context.ToPixels(cornerRadius.TopRight),
						Context.ToPixels(cornerRadius.BottomRight), Context.ToPixels(cornerRadius.BottomRight),
						Context.ToPixels(cornerRadius.BottomLeft), Context.ToPixels(cornerRadius.BottomLeft)
					}, null, null));

			// The fill color comes from BackgroundColor, converted to an Android color.
			background.Paint.Color = Element.BackgroundColor.ToAndroid();

			Background = background;
		}

		protected override void UpdateBackground()
		{
		}

		void UpdateElevation()
		{
			// Native view elevation exists only from API level 21 onward, so older devices skip
			// it.
			if ((int)global::Android.OS.Build.VERSION.SdkInt < 21)
				return;
			var elevation = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.VisualElement.GetElevation(Element);
			// A null elevation means none was set, so the native value is left as it is.
			if (elevation == null)
				return;
			// Converts units to pixels, so an elevation of 4 at density 2.0 becomes 8 pixels.
			Elevation = Context.ToPixels(elevation.Value);
		}
	}
}
