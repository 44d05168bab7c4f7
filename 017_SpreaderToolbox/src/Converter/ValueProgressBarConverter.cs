/*
 * Turns a value into a 0-to-1 progress fraction, taking the maximum from the text of a Label
 * passed as the parameter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SpreaderToolbox.Converter
{
    public class ValueProgressBarConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is Label maxlabel)
            {
                // For example, a value of 50.0 with label text "200" gives 0.25; unparsable label
                // text leaves the maximum 0, so the result is null.
                int.TryParse(maxlabel.Text, out int maxvalue);
                if (maxvalue != 0)
                    return ((double)value / maxvalue);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotSupportedException();
        }
    }
}
