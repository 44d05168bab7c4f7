/*
 * Exposes each corner of a Card's CornerRadius as its own attached double property, so markup can
 * set one corner without restating the other three. Setting an attached corner fires its changed
 * callback, which calls the matching Set helper; that helper reads the Card's current
 * CornerRadius, replaces one corner through ViewCornerRadiusProperty and writes the result back.
 * The Get helpers read from the Card's CornerRadius, not from the attached values, so they report
 * the radius actually applied. Elements that are not Cards are left unchanged on set and get the
 * default radius's corner on get.
 */
using Selviria.IoM.UIFramework.Internals;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Attached
{
	public static class CardCornerRadius
	{
		/// <summary>
		/// The changed callback runs only when a new value differs from the current one, so setting
		/// a corner to exactly this default does not reach the Card.
		/// </summary>
		public static readonly BindableProperty TopLeftProperty =
			BindableProperty.CreateAttached("TopLeft", typeof(double), typeof(CardCornerRadius), -0.00001, propertyChanged: TopLeftPropertyChanged);

		public static readonly BindableProperty TopRightProperty =
			BindableProperty.CreateAttached("TopRight", typeof(double), typeof(CardCornerRadius), -0.00001, propertyChanged: TopRightPropertyChanged);

		public static readonly BindableProperty BottomLeftProperty =
			BindableProperty.CreateAttached("BottomLeft", typeof(double), typeof(CardCornerRadius), -0.00001, propertyChanged: BottomLeftPropertyChanged);

		public static readonly BindableProperty BottomRightProperty =
			BindableProperty.CreateAttached("BottomRight", typeof(double), typeof(CardCornerRadius), -0.00001, propertyChanged: BottomRightPropertyChanged);

		/// <summary>
		/// All four corners share this single Card property, so every setter must read, modify and
		/// write back to keep the other three corners.
		/// </summary>
		private static BindableProperty Property => Card.CornerRadiusProperty;

		#region Properties

		private static void TopLeftPropertyChanged(BindableObject bindable, object oldvalue, object newvalue) => SetTopLeft(bindable, (double)newvalue);

		private static void TopRightPropertyChanged(BindableObject bindable, object oldvalue, object newvalue) => SetTopRight(bindable, (double)newvalue);

		private static void BottomLeftPropertyChanged(BindableObject bindable, object oldvalue, object newvalue) => SetBottomLeft(bindable, (double)newvalue);

		private static void BottomRightPropertyChanged(BindableObject bindable, object oldvalue, object newvalue) => SetBottomRight(bindable, (double)newvalue);

		#endregion
		
		public static double GetTopLeft(BindableObject element) =>
			ViewCornerRadiusProperty<Card>.Get(element, Property, Corner.TopLeft);

		public static void SetTopLeft(BindableObject element, double value) =>
			ViewCornerRadiusProperty<Card>.Set(element, Property, Corner.TopLeft, value);
		
		public static double GetTopRight(BindableObject element) =>
			ViewCornerRadiusProperty<Card>.Get(element, Property, Corner.TopRight);

		public static void SetTopRight(BindableObject element, double value) =>
			ViewCornerRadiusProperty<Card>.Set(element, Property, Corner.TopRight, value);
		
		public static double GetBottomLeft(BindableObject element) =>
			ViewCornerRadiusProperty<Card>.Get(element, Property, Corner.BottomLeft);

		public static void SetBottomLeft(BindableObject element, double value) =>
			ViewCornerRadiusProperty<Card>.Set(element, Property, Corner.BottomLeft, value);

		public static double GetBottomRight(BindableObject element) =>
			ViewCornerRadiusProperty<Card>.Get(element, Property, Corner.BottomRight);

		public static void SetBottomRight(BindableObject element, double value) =>
			ViewCornerRadiusProperty<Card>.Set(element, Property, Corner.BottomRight, value);
	}
}
