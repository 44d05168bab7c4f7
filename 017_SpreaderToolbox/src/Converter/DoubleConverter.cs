/*
 * Converts between a double in the view model and entry text, accepting a comma or a period as the
 * decimal separator when reading input back.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SpreaderToolbox.Converter
{
    public class DoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a double is shown as 0.
            double val = value is double dVal ? dVal : 0;

            // Whole numbers become strings, so 3.0 shows as "3"; fractional values go back as the
            // double.
            if (val % 1 == 0) return val.ToString();
            else return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string rawValue = (value as string)?.Replace(",", ".");

            // After commas become periods, "2," arrives as "2." and is returned as text, not
            // parsed.
            if (rawValue?.EndsWith(".") ?? false)
            {
                return rawValue;
            }
            else if (double.TryParse(
                rawValue,
                NumberStyles.Float,
                CultureInfo.InvariantCulture,
                out double convertedValue
            ))
            {
                return convertedValue;
            }
            else
            {
                // Null text or text that cannot be parsed yields null.
                return null;
            }
        }
    }
}
