/*
 * Specializes the input field for a numeric setting. The text starts as the converter's string
 * form of the initial value and must be non-empty and within the setting's MinValue to MaxValue.
 * Each successful validation parses the text back into the typed Value.
 */
using System;
using SpreaderToolbox.ArgusXTOnline.Common.Conversion;
using SpreaderToolbox.ArgusXTOnline.Common.Validation;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels
{
    public class NumericSettingInputFieldViewModel<T> : InputFieldViewModel
            where T : struct, IComparable<T>, IEquatable<T>
    {
        private readonly IValueConverter<string, T> _converter;

        public NumericSettingInputFieldViewModel(NumericSetting<T> setting, T initialValue, IValueConverter<string, T> converter)
            : base(setting.Name, converter.ConvertBack(initialValue), setting.Unit)
        {
            _converter = converter;
            Value = initialValue;

            AddValidationRule(new NotEmptyValidation<string>());
            AddValidationRule(new ValueInRangeValidation<string, T>(setting.MinValue, setting.MaxValue, converter));
        }

        private T _value;
        public T Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        protected override void OnValidationFinished(bool isValid)
        {
            // Failed validation leaves Value at the number from the last successful validation.
            if (!isValid)
                return;

            Value = _converter.Convert(Text.Value);
        }
    }
}
