using System.Collections.Generic;
using System.Linq;

namespace SpreaderToolbox.Extensions.ListExtensions
{
	public static class IListExtensions
	{
		/// <summary>
		/// Checks if two IList objects are the same.
		/// </summary>
		/// <typeparam name="T">Generic type</typeparam>
		/// <param name="x">List nr. 1</param>
		/// <param name="y">List nr. 2</param>
		/// <param name="comparer">Optional existing/custom implemented Comparer</param>
		/// <returns>true if identical</returns>
		public static bool IsSequenceEqualTo<T>(this IList<T> x, IList<T> y, IEqualityComparer<T> comparer = null)
		{
			//if one or both are null, but not both are null they CAN'T be the same - return false
			//or both are null, return true
			if (x == null || y == null)
			{
				// Two nulls count as equal. One null and one non-null list do not.
				return x == null && y == null;
			}

			//lists cannot have same sequence if their length aren't the same
			if (x.Count != y.Count)
			{
				return false;
			}

			// A null comparer makes SequenceEqual use the default equality for T.
			return x.SequenceEqual(y, comparer);
		}
	}
}
