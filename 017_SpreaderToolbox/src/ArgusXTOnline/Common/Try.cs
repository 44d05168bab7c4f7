using System;

namespace SpreaderToolbox.ArgusXTOnline.Common;

/// <summary>
/// Runs an action and hands an exception to a fallback instead of throwing it.
/// </summary>
public static class Try
{
    public static T To<T>(Func<T> action, Func<Exception, T> fallback)
    {
        try
        {
            return action();
        }
        catch (Exception ex)
        {
            return fallback(ex);
        }
    }

    public static void To(Action action, Action<Exception> fallback)
    {
        try
        {
            action();
        }
        catch (Exception ex)
        {
            fallback(ex);
        }
    }
}
