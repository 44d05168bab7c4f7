using System;
using System.Globalization;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Xamarin.Forms;

namespace SpreaderToolbox.Converter
{
    /// <summary>
    /// Shows a machine profile picked in a dropdown by its public name; anything else shows as empty text.
    /// </summary>
    public class DropdownMachineToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as MachineProfile)?.publicName ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
