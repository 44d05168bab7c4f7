/*
 * Compares IdenticalDisc entries by their two adjustment values, their transform type and the disc
 * reference they point to. The disc reference is delegated to DbRefEqualityComparer in both Equals
 * and GetHashCode, so its case-insensitive collection and id rules apply here too.
 * DiscEqualityComparer uses this class to compare its identicalDiscs lists element by element.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiscDependencies;

namespace SpreaderToolbox.EqualityComparer
{
	public sealed class IdenticalDiscEqualityComparer : IEqualityComparer<IdenticalDisc>
	{
		public bool Equals(IdenticalDisc x, IdenticalDisc y)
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

			// Nullable.Equals treats two missing adjustments as equal. The disc reference is equal
			// when both are null or when their DbRef fields match.
			return Nullable.Equals(x.adjustmentShort, y.adjustmentShort) &&
				   Nullable.Equals(x.adjustmentLong, y.adjustmentLong) &&
				   x.discTransformType == y.discTransformType &&
				   new DbRefEqualityComparer().Equals(x.disc, y.disc);
		}

		/// <summary>
		/// Here disc is hashed with the DbRef comparer, so the hash matches the case-insensitive Equals.
		/// </summary>
		public int GetHashCode(IdenticalDisc obj) => HashCode.Combine(obj.adjustmentShort, obj.adjustmentLong, obj.discTransformType, ReferenceEquals(obj.disc, null) ? 0 : new DbRefEqualityComparer().GetHashCode(obj.disc));
	}
}
