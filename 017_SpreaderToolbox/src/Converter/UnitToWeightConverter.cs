/*
 * Maps a unit-system name, "metric" or "imperial", to the localized weight unit label, kilograms
 * or pounds, and maps those labels back. Unknown strings give empty text in both directions. Any
 * value that is not a string, including null, throws ArgumentException.
 */
using System;
using System.Globalization;
using SpreaderToolbox.Resx;
using Xamarin.Forms;

namespace SpreaderToolbox.Converter
{
    public class UnitToWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string unitString)
            {
                // Lowercasing first lets "Metric" or "IMPERIAL" match too.
                switch (unitString.ToLower())
                {
                    case "metric":
                        return AppResources.UnitKilograms;
                    case "imperial":
                        return AppResources.UnitPounds;
                    default:
                        return string.Empty;
                }
            }
            throw new ArgumentException("Input value is not valid. Value of type string expected.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string unitString)
            {
                // Reverse lookup needs the exact localized label text, with case-sensitive
                // comparison.
                if (unitString.Equals(AppResources.UnitKilograms))
                    return "metric";
                else if (unitString.Equals(AppResources.UnitPounds))
                    return "imperial";
                else
                    return string.Empty;
            }
            throw new ArgumentException("Input value is not valid. Value of type string expected.");
        }
    }
}
