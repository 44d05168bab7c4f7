/*
 * Gets or sets one corner of a CornerRadius-typed bindable property, acting only when the element
 * is of type T.
 */
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Internals
{
	internal static class ViewCornerRadiusProperty<T>
	{
		public static double Get(BindableObject element, BindableProperty property, Corner corner)
		{
			// Other elements report the matching corner of the property's default radius instead
			// of their own value.
			if (!(element is T))
				return ((CornerRadius)property.DefaultValue).Get(corner);

			return ((CornerRadius)element.GetValue(property)).Get(corner);
		}

		public static void Set(BindableObject element, BindableProperty property, Corner corner, double value)
		{
			if (!(element is T))
				return;

			var radius = (CornerRadius)element.GetValue(property);
			radius = radius.With(corner, value);
			element.SetValue(property, radius);
		}
	}
}
