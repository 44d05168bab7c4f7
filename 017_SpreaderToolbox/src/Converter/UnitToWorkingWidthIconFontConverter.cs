/*
 * Turns a unit system key into a font-related string for the working width icon. The binding is
 * one-way, since ConvertBack throws NotSupportedException.
 */
using Prism.Ioc;
using Prism;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SpreaderToolbox.Converter
{
    public class UnitToWorkingWidthIconFontConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string strValue)
            {
                // Case is ignored when matching the key. Any other string returns an empty string,
                // while a non-string value throws below.
                switch (strValue.ToLower())
                {
                    case "metric":
                        return "metricFontPlaceholder";
                    case "imperial":
                        return "imperialFontPlaceholder";
                    default:
                        return string.Empty;
                }
            }
            throw new ArgumentException("Input value is not valid. Value of type string expected.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
