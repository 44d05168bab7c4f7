/*
 * When attached to an Entry, rewrites each text change into a decimal number with at most two
 * fractional digits. Text that cannot be rewritten is reverted to the previous text. The number is
 * shown in red when it is not strictly between Min and Max.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace SpreaderToolbox.Validator
{
    public class RangeValidationBehavior : Behavior<Entry>
    {
        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        /// <summary>
        /// Both bounds default to 0, and the check is exclusive, so no value is valid until they
        /// are set.
        /// </summary>
        public static readonly BindableProperty MaxProperty =
          BindableProperty.Create("Max", typeof(double), typeof(RangeValidationBehavior), 0d);

        public static readonly BindableProperty MinProperty =
          BindableProperty.Create("Min", typeof(double), typeof(RangeValidationBehavior), 0d);

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            double result;
            string newText = args.NewTextValue;

            if (string.IsNullOrEmpty(newText))
                return;

            // When the whole text is a lone minus, it becomes the previous text with a point
            // appended, or "0." if the field was empty.
            if (newText == "-")
            {
                string oldText = args.OldTextValue;
                newText = string.IsNullOrEmpty(oldText) ? "0." : oldText + ".";
            }

            // Commas and minus signs both become points, so "12,5" and "12-5" both normalize to
            // "12.5".
            string textvalue = newText.Replace(",", ".").Replace("-",".");

            // Accepts digits with an optional point and up to two decimals, so "1.234" and "1.2.3"
            // fail. A lone "." passes here but fails to parse below and turns red.
            Regex regex = new Regex(@"^[0-9]*\.?[0-9]{0,2}$");

            if (regex.IsMatch(textvalue))
            {
                string resultText = textvalue.Replace(".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);

                ((Entry)sender).Text = resultText;
            }
            else
            {
                ((Entry)sender).Text = args.OldTextValue;
                return;
            }


            // Parses the normalised text, which always uses "." as the decimal separator.
            bool isValid = double.TryParse(textvalue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result);

            // The bounds are exclusive: with Min 0 and Max 10, "10" is red and "9.99" is not.
            isValid &= (result < Max && result > Min);
            ((Entry)sender).TextColor = (isValid ? Color.Default : Color.Red);
        }

    }
}
