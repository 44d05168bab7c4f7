/*
 * Picks the working width icon image for a unit system key. It works one way only, since
 * ConvertBack throws NotSupportedException.
 */
using Prism.Ioc;
using Prism;
using System;
using System.Globalization;
using Xamarin.Forms;
using SpreaderToolbox.Resources;

namespace SpreaderToolbox.Converter
{
    public class UnitToWorkingWidthImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string strValue)
            {
                switch (strValue.ToLower())
                {
                    // Both known keys, compared after lowercasing, resolve to the same named icon,
                    // so the image does not differ by unit system.
                    case "metric":
                        return NamedResource.Icon("icon_arbeitsbreite");
                    case "imperial":
                        return NamedResource.Icon("icon_arbeitsbreite");
                    default:
                        // Other strings get an empty FileImageSource rather than null, while
                        // non-string input throws below.
                        return new FileImageSource();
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
