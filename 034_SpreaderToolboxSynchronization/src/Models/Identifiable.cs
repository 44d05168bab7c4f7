namespace SpreaderToolbox.Synchronization.Models;
/// <summary>
/// Represents an identifier that can be derived from an <see cref="ISubmittable"/>'s origin.
/// 
/// This id must be globally unique
/// and always refer to the same origin. That means if you are using IMDb ids, you must add the "tt" prefix
/// to the number to add an entity type designator.
/// </summary>
public readonly struct Identifiable : IEquatable<Identifiable>
{
	/// <summary>
	/// Kept nullable so a default Identifiable is usable without calling the constructor. Id turns
	/// null into an empty string, so equality and hashing never see null. Both compare ordinally
	/// and case-sensitively, so equal values always get equal hash codes.
	/// </summary>
	private readonly string? id;

	/// <summary>
	/// Create a new instance of the <see cref="Identifiable"/> struct.
	/// </summary>
	/// <param name="id">The identifier value.</param>
	public Identifiable(string? id) => this.id = id;

	/// <summary>
	/// The identifier value, or an empty string if none was given.
	/// </summary>
	public string Id => id ?? string.Empty;

	/// <inheritdoc/>
	public bool Equals(Identifiable other) => Id == other.Id;

	/// <inheritdoc/>
	public override bool Equals(object? obj) => obj is Identifiable other && Equals(other);

	/// <summary>
	/// Determines whether two identifiers are equal.
	/// </summary>
	public static bool operator ==(Identifiable? left, Identifiable? right) => left.Equals(right);

	/// <summary>
	/// Determines whether two identifiers are not equal.
	/// </summary>
	public static bool operator !=(Identifiable? left, Identifiable? right) => !left.Equals(right);

	/// <inheritdoc/>
	public override int GetHashCode() => Id.GetHashCode(StringComparison.Ordinal);

	/// <inheritdoc/>
	public override string ToString() => Id;
}
