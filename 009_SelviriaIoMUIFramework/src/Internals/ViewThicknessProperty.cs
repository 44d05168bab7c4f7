using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Internals
{
	internal static class ViewThicknessProperty<T>
	{
		/// <summary>
		/// An attached double named after the side (default 0.0) whose changes are written to that
		/// side of <paramref name="property"/>, so binding Margin.Left in XAML changes only the left side.
		/// </summary>
		public static BindableProperty Attach(System.Type owner, BindableProperty property, Side side) =>
			BindableProperty.CreateAttached(side.ToString(), typeof(double), owner, 0.0,
				propertyChanged: (bindable, oldValue, newValue) => Set(bindable, property, side, (double)newValue));

		public static double Get(BindableObject element, BindableProperty property, Side side)
		{
			if (!(element is T))
				return 0d;

			var thickness = (Thickness)element.GetValue(property);
			return side switch
			{
				Side.Left => thickness.Left,
				Side.Top => thickness.Top,
				Side.Right => thickness.Right,
				_ => thickness.Bottom
			};
		}

		public static void Set(BindableObject element, BindableProperty property, Side side, double value)
		{
			// Elements that are not T are silently ignored, so attaching to other views has no
			// effect.
			if (!(element is T))
				return;

			// Read, change and write back, because one side of the stored struct cannot be
			// changed in place.
			var thickness = (Thickness)element.GetValue(property);
			switch (side)
			{
				case Side.Left: thickness.Left = value; break;
				case Side.Top: thickness.Top = value; break;
				case Side.Right: thickness.Right = value; break;
				default: thickness.Bottom = value; break;
			}
			element.SetValue(property, thickness);
		}
	}
}
