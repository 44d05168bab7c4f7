/*
 * Log tag that marks this feature's entries, as AlarmDisplayService uses it.
 */
namespace SpreaderToolbox.ArgusXTOnline;

public static class ArgusXTOnlineFeature
{
    #region Fields

    public const string LOGTAG = "ArgusXT-online";

    #endregion
}
