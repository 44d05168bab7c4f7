/*
 * A single validation rule: Check tests a value, and ValidationMessage describes a failure.
 */
namespace SpreaderToolbox.ArgusXTOnline.Common.Validation;

public interface IValidationRule<T>
{
    #region Properties

    string ValidationMessage { get; }

    #endregion
    
    #region Methods

    bool Check(T value);

    #endregion
}
