/*
 * Shows a nullable int as its number, or empty text when it has no value. Entered text is parsed
 * back to an int, and empty or non-numeric text gives null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SpreaderToolbox.Converter
{
    public class NullableIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? val = value as int?;
            return val.HasValue ? val.Value : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strValue = value as string;
            if (int.TryParse(strValue, out int resultint))
            {
                return resultint;
            }
            return null;
        }
    }
}
