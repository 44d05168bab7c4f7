/*
 * Content view with two integer bindable properties, InnerWidth and InnerHeigth. Both default to 0
 * and bind two-way unless a binding says otherwise, so values set on the view flow back to a bound
 * source.
 */
using Xamarin.Forms;

namespace SpreaderToolbox.QR.Controls
{
	public class CustomContentView : ContentView
	{
		// innerwidth
		public static readonly BindableProperty InnerWidthProperty = BindableProperty.Create(propertyName: "InnerWidth",
			returnType: typeof(int),
			declaringType: typeof(CustomContentView),
			defaultValue: default(int),
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: InnerWidthPropertyChanged);

		public int InnerWidth
		{
			get { return (int)GetValue(InnerWidthProperty); }
			set { SetValue(InnerWidthProperty, value); }
		}

		/// <summary>
		/// Writes the new value back through the property. It already equals the stored value, so
		/// SetValue raises no second change and the callback does not loop; the same holds for
		/// InnerHeigth.
		/// </summary>
		private static void InnerWidthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((CustomContentView)bindable).InnerWidth = (int)newValue;
		}

		// innerheight
		public static readonly BindableProperty InnerHeigthProperty = BindableProperty.Create(propertyName: "InnerHeigth",
			returnType: typeof(int),
			declaringType: typeof(CustomContentView),
			defaultValue: default(int),
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: InnerHeigthPropertyChanged);

		public int InnerHeigth
		{
			get { return (int)GetValue(InnerHeigthProperty); }
			set { SetValue(InnerHeigthProperty, value); }
		}

		private static void InnerHeigthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((CustomContentView)bindable).InnerHeigth = (int)newValue;
		}
	}
}
