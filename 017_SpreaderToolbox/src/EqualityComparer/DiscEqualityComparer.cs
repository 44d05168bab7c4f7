/*
 * Decides whether two Disc records describe the same disc by comparing their scalar fields, their
 * manufacturer and their related lists. Manufacturer addresses are compared with
 * AddressEqualityComparer and identical-disc entries with IdenticalDiscEqualityComparer, so the
 * rules of those comparers carry over here. GetHashCode mirrors the scalar fields with the same
 * case-insensitive string comparer. For the lists it uses only their lengths, which is a weaker
 * but consistent hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiscDependencies;

namespace SpreaderToolbox.EqualityComparer
{
	public sealed class DiscEqualityComparer : IEqualityComparer<Disc>
	{
		public bool Equals(Disc x, Disc y)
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

			// Strings ignore case, and nullable numbers or dates match when both are null or both
			// hold the same value. The manufacturer is compared field by field. identicalDiscs
			// must match element by element in the same order. workingWidths and workingWidthsFoot
			// use the default equality of their elements.
			return x.discId == y.discId &&
				   string.Equals(x.name, y.name, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.publicName, y.publicName, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.type, y.type, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.orderNumber, y.orderNumber, StringComparison.InvariantCultureIgnoreCase) &&
				   Nullable.Equals(x.longMax, y.longMax) &&
				   Nullable.Equals(x.longMin, y.longMin) &&
				   Nullable.Equals(x.shortMax, y.shortMax) &&
				   Nullable.Equals(x.shortMin, y.shortMin) &&
				   string.Equals(x.color, y.color, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.coating, y.coating, StringComparison.InvariantCultureIgnoreCase) &&
				   Nullable.Equals(x.paddleLong, y.paddleLong) &&
				   Nullable.Equals(x.paddleShort, y.paddleShort) &&
				   string.Equals(x.dataOrigin, y.dataOrigin, StringComparison.InvariantCultureIgnoreCase) &&
				   x.useInDataSheetCreation == y.useInDataSheetCreation &&
				   Nullable.Equals(x.publishedAt, y.publishedAt) &&
				   new AddressEqualityComparer().Equals(x.manufacturer, y.manufacturer) &&
				   x.identicalDiscs.SequenceEqual(y.identicalDiscs, new IdenticalDiscEqualityComparer()) &&
				   x.workingWidths.SequenceEqual(y.workingWidths) &&
				   x.workingWidthsFoot.SequenceEqual(y.workingWidthsFoot) &&
				   string.Equals(x.id, y.id, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Every scalar field from Equals is hashed here, with strings using the case-insensitive
		/// comparer. Two discs that are equal therefore hash alike, while discs that differ only in
		/// list contents may collide.
		/// </summary>
		public int GetHashCode(Disc obj)
		{
			var hashCode = new HashCode();
			hashCode.Add(obj.discId);
			hashCode.Add(obj.name, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.publicName, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.type, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.orderNumber, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.longMax);
			hashCode.Add(obj.longMin);
			hashCode.Add(obj.shortMax);
			hashCode.Add(obj.shortMin);
			hashCode.Add(obj.color, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.coating, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.paddleLong);
			hashCode.Add(obj.paddleShort);
			hashCode.Add(obj.dataOrigin, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.useInDataSheetCreation);
			hashCode.Add(obj.publishedAt);
			// The manufacturer is hashed by content and these sequences by their length, so equal
			// discs get the same hash.
			hashCode.Add(obj.manufacturer, new AddressEqualityComparer());
			// Count() walks each sequence. A null sequence adds a null count, so it is hashed
			// differently from an empty sequence, which adds 0.
			hashCode.Add(obj.identicalDiscs?.Count());
			hashCode.Add(obj.workingWidths?.Count());
			hashCode.Add(obj.workingWidthsFoot?.Count());
			hashCode.Add(obj.id, StringComparer.InvariantCultureIgnoreCase);
			return hashCode.ToHashCode();
		}
	}
}
