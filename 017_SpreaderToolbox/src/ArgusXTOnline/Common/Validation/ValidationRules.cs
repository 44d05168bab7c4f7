using System;
using SpreaderToolbox.ArgusXTOnline.Common.Conversion;
using SpreaderToolbox.Resx;

namespace SpreaderToolbox.ArgusXTOnline.Common.Validation;

/// <summary>
/// Fails for null, and for a text that is empty or only white space.
/// </summary>
public class NotEmptyValidation<T> : IValidationRule<T>
{
    public string ValidationMessage => AppResources.ArgusXTSettingsInvalidValuesMessage;

    public bool Check(T value) => value is string text ? !string.IsNullOrWhiteSpace(text) : value is not null;
}

/// <summary>
/// Passes when the value converts and the result lies within the bounds, both included.
/// </summary>
public class ValueInRangeValidation<TIn, TValue> : IValidationRule<TIn>
    where TValue : IComparable<TValue>
{
    private readonly TValue _minValue;
    private readonly TValue _maxValue;
    private readonly IValueConverter<TIn, TValue> _converter;

    public ValueInRangeValidation(TValue minValue, TValue maxValue, IValueConverter<TIn, TValue> converter)
    {
        _minValue = minValue;
        _maxValue = maxValue;
        _converter = converter;
    }

    public string ValidationMessage => $"{AppResources.ArgusXTSettingsInvalidValuesMessage} ({_minValue} - {_maxValue})";

    public bool Check(TIn value)
    {
        if (!_converter.CanConvert(value))
            return false;

        var converted = _converter.Convert(value);
        return converted.CompareTo(_minValue) >= 0 && converted.CompareTo(_maxValue) <= 0;
    }
}
