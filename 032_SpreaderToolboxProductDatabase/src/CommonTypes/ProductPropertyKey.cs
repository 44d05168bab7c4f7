/*
 * Identifies a product property by a numeric key plus a name, as an immutable value whose
 * equality, hash and operators all compare both parts, so it can key dictionaries and sets.
 */
using Selviria.SelmeRo.CommonTypes;
using System;

namespace SpreaderToolbox.ProductDatabase.CommonTypes;

public readonly struct ProductPropertyKey : IEquatable<ProductPropertyKey>
{
	public ushort Key { get; }

	public string Name { get; }

	public ProductPropertyKey(ushort key, string name)
	{
		Key = key;
		Name = name;
	}

	public override string ToString() => $"{Name} ({Key})";

	/// <summary>
	/// Both parts must match: the same number with a different name, even differing only by case,
	/// is a different key.
	/// </summary>
	public bool Equals(ProductPropertyKey other) => Key == other.Key && Name == other.Name;

	public override bool Equals(object obj) => obj is ProductPropertyKey other && Equals(other);

	public override int GetHashCode() => HashCode.Combine(Key, Name);

	public static bool operator ==(ProductPropertyKey left, ProductPropertyKey right) => left.Equals(right);

	public static bool operator !=(ProductPropertyKey left, ProductPropertyKey right) => !left.Equals(right);
}
