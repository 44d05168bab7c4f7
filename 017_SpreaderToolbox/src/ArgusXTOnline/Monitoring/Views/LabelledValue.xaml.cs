/*
 * Shows a caption label and a value label, and can replace the value's text and colour with a
 * matching entry from Mapping. On each Value change, the first entry whose Value equals the new
 * value is looked up; without a match, the text is the raw ToString.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LabelledValue
	{
		public LabelledValue()
		{
			InitializeComponent();
		}

		public static readonly BindableProperty CaptionProperty = BindableProperty.Create(
			propertyName: "Caption",
			returnType: typeof(string),
			declaringType: typeof(Label),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.OneTime,
			propertyChanged: OnCaptionChanged);

		public string Caption
		{
			get { return (string)GetValue(CaptionProperty); }
			set { SetValue(CaptionProperty, value); }
		}


		public static readonly BindableProperty ValueProperty = BindableProperty.Create(
			propertyName: "Value",
			returnType: typeof(object),
			declaringType: typeof(Label),
			defaultValue: null,
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: OnValueChanged);

		public string Value
		{
			get { return GetValue(ValueProperty)?.ToString(); }
			set { SetValue(ValueProperty, value); }
		}

		private static void OnCaptionChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var label = ((LabelledValue)bindable).CaptionLabel;
			var captionText = (string)newValue;
			label.Text = captionText;
		}

		private static void OnValueChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// A null value returns early, so the label keeps its previous text.
			if (newValue == null)
			{
				return;
			}
			var labelledValue = (LabelledValue)bindable;
			var label = labelledValue.ValueLabel;
			
			var valueRepresentation = newValue.ToString();

			// For example, an entry with Value 3, Text "On" and a green Color turns 3 into green
			// "On". With empty Text, it shows "3" instead.
			if (TryGetEntryFor(newValue, labelledValue.Mapping, out var entry))
			{
				if (entry != null)
				{
					valueRepresentation = string.IsNullOrEmpty(entry.Text) ? entry.Value.ToString() : entry.Text;
					label.TextColor = entry.Color;
				}
			}
			label.Text = valueRepresentation;
		}

		private static bool TryGetEntryFor(object value, ValueRepresentationLookup mapping, out ValueRepresentation entry)
		{
			entry = mapping?.FirstOrDefault(e => e.Value.Equals(value));
			return entry != null;
		}

		/// <summary>
		/// Mapping is not bindable and is read only when Value changes, so set it before Value.
		/// </summary>
		public ValueRepresentationLookup Mapping { get; set; }
	}
}
