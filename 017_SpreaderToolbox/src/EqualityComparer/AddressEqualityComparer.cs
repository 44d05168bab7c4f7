/*
 * Compares two Address objects field by field, treating text case-insensitively under the
 * invariant culture and contact lists by content, for use as an IEqualityComparer in sets,
 * dictionaries or LINQ. Equals and GetHashCode read the same fields with matching string
 * comparers, so addresses that compare equal always produce the same hash. The private
 * SequenceHash helper turns each contact list into a single number that GetHashCode can feed into
 * its HashCode builder.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using SpreaderToolbox.Extensions.ListExtensions;

namespace SpreaderToolbox.EqualityComparer
{
	public sealed class AddressEqualityComparer : IEqualityComparer<Address>
	{
		public bool Equals(Address x, Address y)
		{
			// The same instance, including two nulls, counts as equal before any field is read.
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

			// Objects of different runtime types are never equal, even when one derives from the
			// other.
			if (x.GetType() != y.GetType())
			{
				return false;
			}

			// Strings use InvariantCultureIgnoreCase, so "Main St" equals "MAIN ST". The list
			// fields go through IsSequenceEqualTo, which needs the same elements in the same order
			// and treats null as equal only to null.
			return string.Equals(x.dataOrigin, y.dataOrigin, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.versions, y.versions, StringComparison.InvariantCultureIgnoreCase) &&
				   x.addressId == y.addressId &&
				   string.Equals(x.customerId, y.customerId, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.type, y.type, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.name, y.name, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.firstname, y.firstname, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.lastname, y.lastname, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.street, y.street, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.zipcode, y.zipcode, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.city, y.city, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.country, y.country, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.postbox, y.postbox, StringComparison.InvariantCultureIgnoreCase) &&
				   x.phone.IsSequenceEqualTo(y.phone) &&
				   x.fax.IsSequenceEqualTo(y.fax) &&
				   x.mobile.IsSequenceEqualTo(y.mobile) &&
				   x.email.IsSequenceEqualTo(y.email) &&
				   string.Equals(x.webUrl, y.webUrl, StringComparison.InvariantCultureIgnoreCase) &&
				   x.isMachineManufacturer == y.isMachineManufacturer &&
				   x.isMaterialManufacturer == y.isMaterialManufacturer &&
				   x.isClient == y.isClient &&
				   x.isSupplier == y.isSupplier &&
				   x.client == y.client &&
				   string.Equals(x.fileStoreId, y.fileStoreId, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.b7Id, y.b7Id, StringComparison.InvariantCultureIgnoreCase) &&
				   Nullable.Equals(x.confirmedAt, y.confirmedAt) &&
				   x.machineTypes.IsSequenceEqualTo(y.machineTypes) &&
				   Nullable.Equals(x.area, y.area) &&
				   string.Equals(x.language, y.language, StringComparison.InvariantCultureIgnoreCase) &&
				   string.Equals(x.contactVia, y.contactVia, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Every field used by Equals is added here, and each string uses the same case-insensitive
		/// comparer, which keeps hashes consistent with Equals. obj must not be null, because its
		/// fields are read directly.
		/// </summary>
		public int GetHashCode(Address obj)
		{
			var hashCode = new HashCode();
			hashCode.Add(obj.dataOrigin, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.versions, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.addressId);
			hashCode.Add(obj.customerId, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.type, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.name, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.firstname, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.lastname, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.street, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.zipcode, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.city, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.country, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.postbox, StringComparer.InvariantCultureIgnoreCase);
			// These lists are hashed by content, independent of order, so that equal
			// addresses holding different list instances get the same hash.
			hashCode.Add(SequenceHash(obj.phone));
			hashCode.Add(SequenceHash(obj.fax));
			hashCode.Add(SequenceHash(obj.mobile));
			hashCode.Add(SequenceHash(obj.email));
			hashCode.Add(obj.webUrl, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.isMachineManufacturer);
			hashCode.Add(obj.isMaterialManufacturer);
			hashCode.Add(obj.isClient);
			hashCode.Add(obj.isSupplier);
			hashCode.Add(obj.client);
			hashCode.Add(obj.fileStoreId, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.b7Id, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.confirmedAt);
			hashCode.Add(SequenceHash(obj.machineTypes));
			hashCode.Add(obj.area);
			hashCode.Add(obj.language, StringComparer.InvariantCultureIgnoreCase);
			hashCode.Add(obj.contactVia, StringComparer.InvariantCultureIgnoreCase);
			return hashCode.ToHashCode();
		}

		/// <summary>
		/// Adds up the default hash of each element, so order does not matter: ["a","b"] and
		/// ["b","a"] give the same value. A null list and an empty list both give 0. This is
		/// allowed because the hash only has to match for lists that are equal.
		/// </summary>
		private static int SequenceHash<T>(IEnumerable<T> items)
		{
			var hash = 0;
			if (items == null)
			{
				return hash;
			}

			var comparer = EqualityComparer<T>.Default;
			foreach (var item in items)
			{
				unchecked
				{
					// Null elements add 0. unchecked lets the sum wrap around on overflow instead
					// of throwing.
					hash += item == null ? 0 : comparer.GetHashCode(item);
				}
			}

			return hash;
		}
	}
}
