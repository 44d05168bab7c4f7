/*
 * Immutable descriptor of a numeric setting holding a caption, unit text, minimum, maximum and
 * default. The constraints on T allow values to be compared with the bounds, but the constructor
 * stores them unchecked.
 */
using System;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    public class NumericSetting<T> : ISetting<T> where T : struct, IComparable<T>, IEquatable<T>
    {
        public NumericSetting(string name, string unit, T minValue, T maxValue, T defaultValue)
        {
            Name = name;
            Unit = unit;
            MinValue = minValue;
            MaxValue = maxValue;
            Default = defaultValue;
        }

        public string Name { get; }

        public string Unit { get; }

        public T MinValue { get; }

        public T MaxValue { get; }

        public T Default { get; }
    }
}
