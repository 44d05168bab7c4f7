/*
 * Binding converter that turns a bool into one of two doubles, given as a comma-separated
 * converter parameter: the first for true, the second for false. For example, "0.5,1" with true
 * gives 0.5. Any exception is caught and sent as a crash report through the IReportService
 * resolved from the Prism container, and the result falls back to 0.
 */
using Prism.Ioc;
using SpreaderToolbox.Core.Services;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SpreaderToolbox.Converter
{
    public class BoolToPartialConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var text = parameter as string;
                if (text != null)
                {
                    // double.Parse uses the invariant culture, so the numbers always take a dot. A
                    // bad number or a missing second entry throws and is reported.
                    var params0 = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToList();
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
            // Also reached when the parameter is not a string or the value is not a bool; this
            // fallback is a boxed int 0, not a double.
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding back to the source is not supported.
            throw new NotSupportedException();
        }
    }
}
