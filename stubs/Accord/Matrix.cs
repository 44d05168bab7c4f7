// Stands in for Accord.Math's index helpers (Accord.Math package not served).
using System;
using System.Collections.Generic;

namespace Accord.Math
{
    public static class Matrix
    {
        /// <summary>Index of the first smallest value; -1 for an empty sequence.</summary>
        public static int MinIndex<T>(this IEnumerable<T> values) where T : IComparable<T>
        {
            int index = -1, i = 0;
            T min = default;
            foreach (var value in values)
            {
                if (index < 0 || value.CompareTo(min) < 0)
                {
                    min = value;
                    index = i;
                }
                i++;
            }
            return index;
        }
    }
}
