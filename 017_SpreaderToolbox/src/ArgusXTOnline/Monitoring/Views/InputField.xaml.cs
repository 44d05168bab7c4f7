/*
 * A Xamarin.Forms content view that shows a caption, a text entry, a unit label and an error label
 * inside a frame. Each bindable property has a changed-callback that copies the new value into the
 * matching child control. Typing in the entry flows back the other way: it sets Text, which is
 * two-way, so a bound source receives the user's edits.
 */
using SpreaderToolbox.Models.UI.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class InputField : ContentView
	{
		/// <summary>
		/// InitializeComponent must run first because it creates the named children; subscribing
		/// before it would hit a null Entry.
		/// </summary>
		public InputField ()
		{
			InitializeComponent ();

			Entry.TextChanged += OnEntryTextChanged;
		}

		public string Caption
		{
			get { return (string)GetValue (CaptionProperty); }
			set { SetValue (CaptionProperty, value); }
		}
		/// <summary>
		/// One-time binding: Caption and Unit take a bound value once, and their callbacks copy it
		/// into the labels.
		/// </summary>
		public static readonly BindableProperty CaptionProperty =
			BindableProperty.Create ("Caption", typeof (string), typeof (InputField), string.Empty, BindingMode.OneTime, null, OnCaptionChanged);

		private static void OnCaptionChanged (BindableObject bindable, object oldValue, object newValue)
		{
			((InputField)bindable).CaptionLabel.Text = (string)newValue;
		}

		public string Unit
		{
			get { return (string)GetValue (UnitProperty); }
			set { SetValue (UnitProperty, value); }
		}
		public static readonly BindableProperty UnitProperty =
			BindableProperty.Create ("Unit", typeof (string), typeof (InputField), string.Empty, BindingMode.OneTime, null, OnUnitChanged);

		private static void OnUnitChanged (BindableObject bindable, object oldValue, object newValue)
		{
			((InputField)bindable).UnitLabel.Text = (string)newValue;
		}

		public string Text
		{
			get { return (string)GetValue (TextProperty); }
			set { SetValue (TextProperty, value); }
		}
		/// <summary>
		/// Two-way, so both directions work: source changes reach the entry through OnTextChanged,
		/// and typed text reaches the source through OnEntryTextChanged.
		/// </summary>
		public static readonly BindableProperty TextProperty =
			BindableProperty.Create ("Text", typeof (string), typeof (InputField), string.Empty, BindingMode.TwoWay, null,	OnTextChanged);
		
		private static void OnTextChanged (BindableObject bindable, object oldValue, object newValue)
		{
			((InputField)bindable).Entry.Text = (string)newValue;
		}

		public bool IsValid
		{
			get { return (bool)GetValue (IsValidProperty); }
			set { SetValue (IsValidProperty, value); }
		}
		/// <summary>
		/// Defaults to true, so the frame border starts white and turns red only once a false value
		/// is bound.
		/// </summary>
		public static readonly BindableProperty IsValidProperty =
			BindableProperty.Create ("IsValid", typeof (bool), typeof (InputField), true, BindingMode.OneWay, null, OnIsValidChanged);

		private static void OnIsValidChanged (BindableObject bindable, object oldValue, object newValue)
		{
			((InputField)bindable).InputFrame.BorderColor = (bool)newValue ? Color.White : Color.Red;
		}

		public bool AllowFraction
		{
			get { return (bool)GetValue (AllowFractionProperty); }
			set { SetValue (AllowFractionProperty, value); }
		}
		/// <summary>
		/// Defaults to true and is forwarded to the entry's own AllowFraction setting.
		/// </summary>
		public static readonly BindableProperty AllowFractionProperty =
			BindableProperty.Create ("AllowFraction", typeof (bool), typeof (InputField), true, BindingMode.OneTime, null, OnAllowFractionChanged);

		private static void OnAllowFractionChanged (BindableObject bindable, object oldValue, object newValue)
		{
			((InputField)bindable).Entry.AllowFraction = (bool)newValue;
		}

		public string ErrorText
		{
			get { return (string)GetValue (ErrorTextProperty); }
			set { SetValue (ErrorTextProperty, value); }
		}
		public static readonly BindableProperty ErrorTextProperty =
			BindableProperty.Create ("ErrorText", typeof (string), typeof (InputField), string.Empty, BindingMode.OneWay, null, OnErrorTextChanged);

		private static void OnErrorTextChanged (BindableObject bindable, object oldValue, object newValue)
		{
			((InputField)bindable).ErrorLabel.Text = (string)newValue;
		}

		/// <summary>
		/// Writing the entry's new text back into Text calls OnTextChanged, which sets the entry to
		/// that same string. A bindable property raises no change for an equal value, so the round
		/// trip stops there.
		/// </summary>
		private void OnEntryTextChanged (object sender, TextChangedEventArgs e)
		{
			Text = e.NewTextValue;
		}
	}
}
