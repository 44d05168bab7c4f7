/*
 * Two string extension helpers for culture-independent formatting and for joining.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;


namespace Selviria.IoM.AppFramework.Licensing.Extensions
{
  internal static class StringExtensions
  {
    /// <summary>
    /// Uses the invariant culture, so "{0}" with 1.5 yields "1.5" even under a comma-decimal
    /// locale.
    /// </summary>
    [MethodImpl (MethodImplOptions.AggressiveInlining)]
    public static string Interpolate (this string str, params object[] args)
      => string.Format (System.Globalization.CultureInfo.InvariantCulture, str, args);


    [MethodImpl (MethodImplOptions.AggressiveInlining)]
    public static string Join (this IEnumerable<string> strings, string separator)
      => string.Join (separator, strings);
  }
}
