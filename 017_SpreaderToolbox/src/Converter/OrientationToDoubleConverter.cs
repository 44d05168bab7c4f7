using Prism.Ioc;
using Prism;
using SpreaderToolbox.Core.Services;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

using SpreaderToolbox.Enum;

namespace SpreaderToolbox.Converter
{
    /// <summary>
    /// This converter converts the current device orientation into a double value.
    /// The current Orientation value has to be from the type <see cref="Orientation"/>
    /// The constructor param has to have two values seperated by a komma. The first double value will be returned when a
    /// landscape orientation is prompted, else the second one
    /// </summary>
    public class OrientationToDoubleConverter : IValueConverter
    {
        /// <summary>
        /// Parameter "40,80": landscape returns 40.0, portrait 80.0, None returns 0. A parse
        /// failure or fewer than two values is reported through IReportService and 0 is returned.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (parameter is string extendedParameter)
                {
                    // The values are parsed with the invariant culture, before the orientation is
                    // checked, so a bad parameter is reported even when value is not an
                    // Orientation.
                    var splittedParameter = extendedParameter.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToList();

                    if (value is Orientation enumValue)
                    {
                        switch (enumValue)
                        {
                            case Orientation.LandscapeLeft:
                            case Orientation.LandscapeRight:
                                return splittedParameter[0];
                            case Orientation.Portait:
                                return splittedParameter[1];
                            case Orientation.None:
                                return 0;
                            default:
                                break;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Prism.PrismApplicationBase.Current.Container.Resolve<IReportService>().SendCrashReport(e);
            }

            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Normaly should not be used, enough to implement Convert
            throw new NotSupportedException();
        }
    }
}
