/*
 * Shows a DateTime as its short date and short time joined by " | ", or " - " for null. As a
 * markup extension it returns itself, so XAML can use it inline.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Converter
{
    public class VisualDateTimeConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
					return " - ";

            var val = (DateTime)value;
            // These formats follow the current culture, not the culture argument.
            return val.ToShortDateString() + " | " + val.ToShortTimeString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
