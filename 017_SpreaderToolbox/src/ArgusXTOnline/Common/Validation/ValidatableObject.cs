/*
 * Value, Errors and IsValid notify changes through Prism's SetProperty; Errors and IsValid change
 * only in Validate, so they reflect the value at the last call, not later edits.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;

namespace SpreaderToolbox.ArgusXTOnline.Common.Validation;

/// <summary>
/// A value with validation rules; <see cref="Validate"/> checks it against all of them and keeps the
/// messages of the rules it fails.
/// </summary>
public class ValidatableObject<T> : BindableBase, IValidatable
{
    #region Fields

    private T _value;
    private IReadOnlyList<string> _errors = new string[0];
    private bool _isValid = true;

    #endregion

    #region Constructor

    public ValidatableObject(T value)
    {
        _value = value;
    }

    #endregion

    #region Properties

    public List<IValidationRule<T>> Validations { get; } = new();

    public T Value
    {
        get => _value;
        set => SetProperty(ref _value, value);
    }

    public IReadOnlyList<string> Errors
    {
        get => _errors;
        private set => SetProperty(ref _errors, value);
    }

    public bool IsValid
    {
        get => _isValid;
        private set => SetProperty(ref _isValid, value);
    }

    #endregion

    #region Methods

    public bool Validate()
    {
        // Every rule is checked, not just up to the first failure, so Errors lists all messages in
        // rule order; with no rules it is empty and the value is valid.
        Errors = Validations.Where(rule => !rule.Check(Value)).Select(rule => rule.ValidationMessage).ToArray();
        IsValid = Errors.Count == 0;
        return IsValid;
    }

    #endregion
}
