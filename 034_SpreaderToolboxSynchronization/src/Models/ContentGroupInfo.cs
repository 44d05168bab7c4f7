namespace SpreaderToolbox.Synchronization.Models;
/// <summary>
/// Contains the content group metadata for items that reflect a set of <see cref="SourceItem"/> entries in a <see cref="SynchronizationItem"/>.
/// </summary>
public readonly struct ContentGroupInfo
{
	/// <summary>
	/// Create a new instance of the <see cref="ContentGroupInfo"/> struct.
	/// </summary>
	/// <param name="identifier">The identifier of the group.</param>
	/// <param name="contentState">The collection state of the content group.</param>
	/// <param name="lastSynchronizedAt">The timestamp at which the group was last synchronized with a remote source, or <c>null</c> if it was not yet synchronized.</param>
	public ContentGroupInfo(Identifiable identifier, SynchronizationState contentState, DateTimeOffset? lastSynchronizedAt = null)
	{
		// Equality and the hash code cover all three values, so two infos for the same group count
		// as different once their state or timestamp differs. An identifier built from null equals
		// one built from an empty string, so such groups also compare equal.
		Identifier = identifier;
		ContentState = contentState;
		// Two null timestamps compare equal. Timestamps compare as instants, so the same moment
		// under different offsets is equal and hashes alike.
		LastSynchronizedAt = lastSynchronizedAt;
	}

	/// <summary>
	/// The identifier of the group.
	/// </summary>
	public Identifiable Identifier { get; }

	/// <summary>
	/// The collection state of the content group.
	/// </summary>
	public SynchronizationState ContentState { get; }

	/// <summary>
	/// The timestamp at which the group was last synchronized with a remote source, or <c>null</c> if it was not yet synchronized.
	/// </summary>
	public DateTimeOffset? LastSynchronizedAt { get; }

	/// <inheritdoc/>
	public override string ToString() => $"Content group {Identifier} with state {ContentState} (last synchronized at {LastSynchronizedAt})";

	/// <summary>
	/// Determines whether this instance equals another <see cref="ContentGroupInfo"/>.
	/// </summary>
	/// <param name="other">The instance to compare with.</param>
	public bool Equals(ContentGroupInfo other) =>
		Identifier.Equals(other.Identifier)
		&& ContentState == other.ContentState
		&& Nullable.Equals(LastSynchronizedAt, other.LastSynchronizedAt);

	/// <inheritdoc/>
	public override bool Equals(object? obj) => obj is ContentGroupInfo other && Equals(other);

	/// <summary>
	/// Determines whether two <see cref="ContentGroupInfo"/> instances are equal.
	/// </summary>
	public static bool operator ==(ContentGroupInfo left, ContentGroupInfo right) => left.Equals(right);

	/// <summary>
	/// Determines whether two <see cref="ContentGroupInfo"/> instances are not equal.
	/// </summary>
	public static bool operator !=(ContentGroupInfo left, ContentGroupInfo right) => !left.Equals(right);

	/// <inheritdoc/>
	public override int GetHashCode() => HashCode.Combine(Identifier, ContentState, LastSynchronizedAt);
}
