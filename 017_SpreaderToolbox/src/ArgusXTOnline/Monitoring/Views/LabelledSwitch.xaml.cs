/*
 * Wraps an inner Switch and a CaptionLabel behind bindable properties. The change callbacks for
 * IsToggled, Caption and LabelStyle copy each new value into those children, which
 * InitializeComponent creates. User toggles flow back through SwitchOnToggled into IsToggled.
 */
using Xamarin.Forms;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Views
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class LabelledSwitch
	{
		public LabelledSwitch()
		{
			InitializeComponent();
		}

		/// <summary>
		/// With OneTime as the default mode, a binding supplies only the initial value unless the
		/// binding asks for another mode.
		/// </summary>
		public static readonly Xamarin.Forms.BindableProperty IsToggledProperty = Xamarin.Forms.BindableProperty.Create(
		propertyName: "IsToggled",
		returnType: typeof(bool),
		declaringType: typeof(LabelledSwitch),
		defaultValue: false,
		defaultBindingMode: Xamarin.Forms.BindingMode.OneTime,
		propertyChanged: OnToggledChanged);

		public bool IsToggled
		{
			get { return (bool)GetValue(IsToggledProperty); }
			set { SetValue(IsToggledProperty, value); }
		}

		/// <summary>
		/// Mirrors the value onto the inner Switch. When the change came from SwitchOnToggled, the
		/// switch already holds that value.
		/// </summary>
		private static void OnToggledChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var labelledSwitch = (LabelledSwitch)bindable;
			bool newIsToggled = (bool)newValue;
			labelledSwitch.Switch.IsToggled = newIsToggled;
		}
		public static readonly Xamarin.Forms.BindableProperty CaptionProperty = Xamarin.Forms.BindableProperty.Create(
			propertyName: nameof(Caption),
			returnType: typeof(string),
			declaringType: typeof(InputField),
			defaultValue: string.Empty,
			defaultBindingMode: Xamarin.Forms.BindingMode.OneTime,
			propertyChanged: OnCaptionChanged);
		public string Caption
		{
			get { return (string)GetValue(CaptionProperty); }
			set { SetValue(CaptionProperty, value); }
		}

		private static void OnCaptionChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var label = ((LabelledSwitch)bindable).CaptionLabel;
			var captionText = (string)newValue;
			label.Text = captionText;
		}

		/// <summary>
		/// Handles the inner Switch's Toggled event, so readers of IsToggled see the user's choice.
		/// </summary>
		private void SwitchOnToggled(object sender, Xamarin.Forms.ToggledEventArgs e)
		{
			IsToggled = e.Value;
		}

		public static readonly Xamarin.Forms.BindableProperty LabelStyleProperty = Xamarin.Forms.BindableProperty.Create(
		propertyName: "LabelStyle",
		returnType: typeof(Xamarin.Forms.Style),
		declaringType: typeof(LabelledSwitch),
		defaultValue: default(Xamarin.Forms.Style),
		defaultBindingMode: Xamarin.Forms.BindingMode.OneWay,
		propertyChanged: LabelStylePropertyChanged);

		public Xamarin.Forms.Style LabelStyle
		{
			get { return (Xamarin.Forms.Style)GetValue(LabelStyleProperty); }
			set { SetValue(LabelStyleProperty, value); }
		}

		/// <summary>
		/// A null or non-Style value is ignored, so clearing LabelStyle leaves the caption with its
		/// last applied style.
		/// </summary>
		private static void LabelStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (newValue is Xamarin.Forms.Style style && bindable is LabelledSwitch thisLabelledValue)
			{
				thisLabelledValue.CaptionLabel.Style = style;
			}
		}
	}
}
