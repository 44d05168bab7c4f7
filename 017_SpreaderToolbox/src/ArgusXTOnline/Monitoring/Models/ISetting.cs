/*
 * A named setting with a default; T must be a comparable value type.
 */
using System;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    public interface ISetting<T> where T : struct, IComparable<T>
    {
        string Name { get; }

        T Default { get; }
    }
}
