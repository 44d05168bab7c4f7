using System;
using System.Collections.Generic;
using System.Linq;

namespace SpreaderToolbox.ArgusXTOnline.Extensions;

/// <summary>
/// Simple extensions for enumerables.
/// </summary>
public static class EnumerableExtensions
{
    /// <summary>
    /// Takes the last <paramref name="amount"/> from the <paramref name="source"/> (or <paramref name="source"/> itself, if the latter has no more elements).
    /// </summary>
    /// <typeparam name="T">The type of elements to put into the returned array.</typeparam>
    /// <param name="source">The source of elements to take the last items from.</param>
    /// <param name="amount">The number of elements to take.</param>
    /// <returns>An array with the last <paramref name="amount"/> elements in <paramref name="source"/>.</returns>
    public static IEnumerable<T> TakeLastSafe<T>(this IEnumerable<T> source, int amount)
    {
        // The source is enumerated twice, once by Count and once by Skip, so it must yield the
        // same elements both times. Math.Max keeps the skip non-negative: with 3 elements and
        // amount 10 nothing is skipped and all 3 are returned, and with 25 elements 15 are
        // skipped.
        return source.Skip(Math.Max(0, source.Count() - amount));
    }

    /// <summary>
    /// Get the item with the maximum value projected by <paramref name="selector"/> from <paramref name="source"/>.
    /// </summary>
    /// <typeparam name="T">The type of element to retrieve.</typeparam>
    /// <param name="source">The sequence to select the maximum element from.</param>
    /// <param name="selector">The value to select by.</param>
    /// <returns>The element with the maximum value if any or <c>null</c> if <paramref name="source"/> is empty.</returns>
    public static T? HavingMax<T>(this IEnumerable<T> source, Func<T, int> selector)
        where T : class
    {
        // Null means nothing has been seen yet, so the first item is always taken, even if it
        // selects int.MinValue.
        int? maxValue = null;
        T? maxEntry = null;
        foreach (var item in source)
        {
            var selected = selector(item);
            // Strict greater-than keeps the first of several equal maxima.
            if (maxValue is null || selected > maxValue)
            {
                maxValue = selected;
                maxEntry = item;
            }
        }

        return maxEntry;
    }

    /// <summary>
    /// Get the item with the maximum value defined by the <paramref name="comparer"/> from <paramref name="source"/>.
    /// </summary>
    /// <typeparam name="T">The type of element to retrieve.</typeparam>
    /// <param name="source">The sequence to select the maximum element from.</param>
    /// <param name="comparer">The comparer to select by.</param>
    /// <returns>The element with the maximum value if any or <c>null</c> if <paramref name="source"/> is empty.</returns>
    public static T? HavingMax<T>(this IEnumerable<T> source, IComparer<T> comparer)
    {
        T? maxEntry = default;
        foreach (var item in source)
        {
            // The first comparison is made against default, so the comparer must accept default as
            // its second argument. An item replaces the current maximum only if it compares
            // strictly greater, so ties keep the earlier item. An empty source returns default.
            if (comparer.Compare(item, maxEntry) > 0)
            {
                maxEntry = item;
            }
        }

        return maxEntry;
    }
}
