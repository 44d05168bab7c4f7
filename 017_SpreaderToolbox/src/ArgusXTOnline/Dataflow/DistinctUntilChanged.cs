using System.Collections;
using System.Collections.Generic;

namespace SpreaderToolbox.ArgusXTOnline.Dataflow;

/// <summary>
///     A Dataflow Transform that forwards only "distinct" values, i.e. values that are not equal to the
///     previous one.
/// </summary>
/// <typeparam name="T">
///     Any .NET CLR Type.
/// </typeparam>
public class DistinctUntilChanged<T>
{
    private T _state;

    /// <summary>
    ///     Forwards only "distinct" values. A "distinct" value is a value not equal to the previous one.
    /// </summary>
    /// <param name="input">
    ///     The input to transform.
    /// </param>
    /// <returns>
    ///     An <see cref="IEnumerable{T}" /> that might contain a single element of type <typeparamref name="T" />.
    /// </returns>
    public IEnumerable<T> Transform(T input)
    {
        // The state starts as default(T), so a first input equal to default, such as 0 or null, is
        // dropped.
        if (EqualityComparer<T>.Default.Equals(input, _state))
            yield break;
        // This runs only when the result is enumerated. An unenumerated result leaves the previous
        // value in place.
        _state = input;
        yield return input;
    }
}
