/*
 * Typed extension of the Xamarin.Forms IValueConverter: Convert and ConvertBack map between TIn
 * and TOut, CanConvert tests an input, and Default gives an output value.
 */
using System.Globalization;
using Xamarin.Forms;

namespace SpreaderToolbox.ArgusXTOnline.Common.Conversion;

public interface IValueConverter<TIn, TOut> : IValueConverter
{
    #region Properties

    TOut Default { get; }

    #endregion
    
    #region Methods

    TOut Convert(object value, object parameter = null, CultureInfo culture = null);

    TOut Convert(TIn value, CultureInfo culture = null);

    bool CanConvert(TIn value, CultureInfo culture = null);

    TIn ConvertBack(TOut value, CultureInfo culture = null);

    #endregion
}
