/*
 * Compares DbRef references by their collection, collection id, confidential flag, id and
 * revision. The collection and id strings ignore case under the invariant culture, and GetHashCode
 * hashes those two strings with the matching comparer so equal references hash alike. As in the
 * other comparers, the same instance or two nulls count as equal, and differing runtime types
 * never do.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Common;

namespace SpreaderToolbox.EqualityComparer
{
	public sealed class DbRefEqualityComparer : IEqualityComparer<DbRef>
	{
		public bool Equals(DbRef x, DbRef y)
		{
			if (ReferenceEquals(x, y))
			{
				return true;
			}

			if (ReferenceEquals(x, null))
			{
				return false;
			}

			if (ReferenceEquals(y, null))
			{
				return false;
			}

			if (x.GetType() != y.GetType())
			{
				return false;
			}

			// Both the collection name and the id ignore case, so "Discs" and "discs" match when
			// the other fields are equal.
			return string.Equals(x.collection, y.collection, StringComparison.InvariantCultureIgnoreCase) &&
				   x.collectionId == y.collectionId &&
				   x.confidential == y.confidential &&
				   string.Equals(x.id, y.id, StringComparison.InvariantCultureIgnoreCase) &&
				   x.revision == y.revision;
		}

		public int GetHashCode(DbRef obj)
		{
			var hashCode = new HashCode();
			hashCode.Add(obj.collection, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.collectionId);
			hashCode.Add(obj.confidential);
			hashCode.Add(obj.id, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.revision);
			return hashCode.ToHashCode();
		}
	}
}
