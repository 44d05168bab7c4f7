/*
 * Converts in both directions between a unit system key and the localized application-rate unit
 * label: kilograms per hectare for "metric" and pounds per acre for "imperial".
 */
using Prism.Ioc;
using Prism;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SpreaderToolbox.Converter
{
    public class UnitToSpreadVolumeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string strValue)
            {
                // Lowercasing first makes "IMPERIAL" match too, and unknown keys give an empty
                // string.
                switch (strValue.ToLower())
                {
                    case "metric":
                        return Resx.AppResources.UnitKilogramsPerHectare;
                    case "imperial":
                        return Resx.AppResources.UnitPoundsPerAcre;
                    default:
                        return string.Empty;
                }
            }
            // A null or any other non-string value ends in an ArgumentException instead of a
            // default label.
            throw new ArgumentException("Input value is not valid. Value of type string expected.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string strValue)
            {
                // ConvertBack needs the exact localized text. An unmatched string gives an empty
                // string, which Convert in turn maps to an empty label.
                if (string.Equals(strValue, Resx.AppResources.UnitKilogramsPerHectare))
                {
                    return "metric";
                }

                if (string.Equals(strValue, Resx.AppResources.UnitPoundsPerAcre))
                {
                    return "imperial";
                }

                return string.Empty;
            }
            throw new ArgumentException("Input value is not valid. Value of type string expected.");
        }
    }
}
