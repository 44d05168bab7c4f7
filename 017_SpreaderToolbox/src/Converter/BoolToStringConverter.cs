/*
 * Binding converter that picks one of two comma-separated strings from the converter parameter:
 * the first entry for true, the second for false. For example, "On,Off" with false gives "Off".
 * Entries are not trimmed, so "On, Off" yields " Off". A parameter without a comma makes the false
 * case throw. The exception is reported through the Prism-resolved IReportService, and an empty
 * string is returned.
 */
using Prism.Ioc;
using SpreaderToolbox.Core.Services;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SpreaderToolbox.Converter
{
    public class BoolToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var text = parameter as string;
                if (text != null)
                {
                    var params0 = text.Split(',').Select(x => x).ToList();
                    if (value is bool)
                    {
                        var b = (bool)value;
                        return b ? params0[0] : params0[1];
                    }
                }
            }
            catch (Exception e)
            {
                var rep = Prism.PrismApplicationBase.Current.Container.Resolve<IReportService>();
                rep.SendCrashReport(e, null);
            }
            // Also returned when the parameter is not a string or the value is not a bool.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
