/*
 * Represents one level of a path joined by "/". A level is either fixed, holding its own string,
 * or variable, reading and writing a string through reflection on a property of a given object.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace SpreaderToolbox.MQTT
{
    public struct Level
    {
        public bool IsVariable { get; }
        public const            string SEPARATOR = "/";

        /// <summary>
        /// Only a variable level sets these two fields; a fixed level leaves them null.
        /// </summary>
        private readonly           object? obj;
        private readonly           PropertyInfo? property;
        private string? value;

        public Level(string value)
        {
            IsVariable = false;
            this.value = value;
            this.obj = default;
            this.property = default;
        }

        public Level(object obj, PropertyInfo property)
        {
            IsVariable = true;
            value = default;
            this.obj = obj;
            this.property = property;
        }

        public string? GetValue()
        {
            if (!IsVariable)
                return value;

            // A null property value makes val null, which the next check rejects.
            var val = property!.GetValue(obj)?.ToString();
            if (string.IsNullOrEmpty(val))
                throw new NotSupportedException($"Null or empty values are not allowed for property '{property.Name}'");

            // A value such as "a/b" is refused because SEPARATOR is the delimiter between levels.
            if (val!.Contains(SEPARATOR, StringComparison.Ordinal))
                throw new NotSupportedException($"The char '{SEPARATOR}' is not allowed for property values for property '{property.Name}'");

            return val;
        }

        public void SetValue(string val)
        {
            // For a variable level the string goes into the property by reflection, so the
            // property must accept a string.
            if (IsVariable)
                property!.SetValue(obj, val);
            else
                value = val;
        }

        /// <summary>
        /// For a variable level, this throws when the property value is invalid.
        /// </summary>
        public override string ToString() => GetValue()!;

        public override bool Equals(object? obj)
        {
            return obj is Level level && Equals(level);
        }

        public bool Equals(Level other)
        {
            // Variable levels on the same object and property are equal whatever the property
            // currently holds, since value stays null for both.
            return Equals(obj, other.obj) &&
                   Equals(property, other.property) &&
                   value == other.value &&

                   IsVariable == other.IsVariable;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(obj, property, value, IsVariable);
        }

        public static bool operator ==(Level left, Level right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Level left, Level right)
        {
            return !(left == right);
        }
    }
}
