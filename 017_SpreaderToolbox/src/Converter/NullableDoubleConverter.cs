/*
 * Formats a nullable double for display and parses edited text back into one, taking a comma or a
 * dot as the decimal separator and returning null when the text is not a number.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Xamarin.Forms;

namespace SpreaderToolbox.Converter
{
    public class NullableDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var input = value as double?;
            var output = string.Empty;

            if (input.HasValue)
            {
                // Whole numbers are returned as a string, so 4.0 becomes "4". Fractional values
                // come back as the boxed double itself.
                if (input.Value % 1 == 0)
                {
                    return input.ToString();
                }

                return input;
            }

            return output;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var input = (value as string).Replace(",", ".");

            // A trailing separator gets a zero, so "3," turns into "3." and then "3.0", which
            // parses as 3.
            if (input.EndsWith("."))
            {
                input += "0";
            }

            if (double.TryParse(input, NumberStyles.Float, CultureInfo.InvariantCulture, out double outputDouble))
            {
                return outputDouble;
            }
            else
            {
                return null;
            }
        }
    }
}
