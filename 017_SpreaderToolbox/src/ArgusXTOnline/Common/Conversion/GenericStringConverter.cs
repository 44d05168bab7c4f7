/*
 * Every string path ends in TryConvert, which wraps Convert.ChangeType with the given or current
 * culture and turns its expected failures into false; Convert and CanConvert differ only in
 * whether they keep the result, and the Xamarin.Forms members delegate to the typed overloads.
 */
using System;
using System.Globalization;

namespace SpreaderToolbox.ArgusXTOnline.Common.Conversion;

/// <summary>
/// Converts between a text and a number (or any other convertible type) in the given culture, the
/// current culture when none is given. A text that does not convert gives <see cref="Default"/>.
/// </summary>
public class GenericStringConverter<T> : IValueConverter<string, T>
    where T : struct, IConvertible
{
    #region Properties

    public T Default => default;

    #endregion

    #region Methods

    /// <summary>
    /// A value already of type T is returned as is; anything else is converted from its text, so
    /// null ends as Default.
    /// </summary>
    public T Convert(object value, object parameter = null, CultureInfo culture = null)
        => value is T typed ? typed : Convert(value?.ToString(), culture);

    public T Convert(string value, CultureInfo culture = null)
        => TryConvert(value, culture, out var result) ? result : Default;

    public bool CanConvert(string value, CultureInfo culture = null) => TryConvert(value, culture, out _);

    public string ConvertBack(T value, CultureInfo culture = null) => value.ToString(culture ?? CultureInfo.CurrentCulture);

    object Xamarin.Forms.IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => Convert(value, parameter, culture);

    object Xamarin.Forms.IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => value is T typed ? ConvertBack(typed, culture) : value?.ToString();

    private static bool TryConvert(string value, CultureInfo culture, out T result)
    {
        // Only these four exception types mean not convertible: "3000000000" for int overflows and
        // gives false, while any other exception propagates.
        try
        {
            result = (T)System.Convert.ChangeType(value, typeof(T), culture ?? CultureInfo.CurrentCulture);
            return true;
        }
        catch (Exception e) when (e is FormatException or OverflowException or InvalidCastException or ArgumentNullException)
        {
            result = default;
            return false;
        }
    }

    #endregion
}
