using System;
using System.Globalization;
using Selviria.IoM.UIFramework.Converters;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Converters
{
    /// <summary>
    /// Turns true into false and back.
    /// </summary>
    public sealed class InvertBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    /// <summary>
    /// True when there is a value to show: not null and, for text, not empty.
    /// </summary>
    public sealed class NullToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is string text ? !string.IsNullOrEmpty(text) : value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}

namespace Selviria.IoM.UIFramework
{
    /// <summary>
    /// The converters the framework's views name as static resources.
    /// </summary>
    public class ViewConverters : ResourceDictionary
    {
        public ViewConverters()
        {
            Add("InvertBool", new InvertBoolConverter());
            Add("NullToVisible", new NullToVisibleConverter());
        }
    }
}
