/*
 * Exposes whether an object currently passes validation.
 */
namespace SpreaderToolbox.ArgusXTOnline.Common.Validation;

public interface IValidatable
{
    #region Properties

    bool IsValid { get; }

    #endregion
}
