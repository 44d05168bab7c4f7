/*
 * Exposes whether a view's data has been changed.
 */
namespace SpreaderToolbox.ArgusXTOnline.Common.Views;

public interface IModifiable
{
    #region Properties

    bool Modified { get; }

    #endregion
}
