using System;

namespace Selviria.IoM.AppFramework.BLE.Connection
{
	/// <summary>Represents the configuration for a connection to a bluetooth device.</summary>
	internal readonly struct StoredConnection
	{
		/// <summary>Creates a new stored connection.</summary>
		/// <remarks>Only allowed to be used internally, because it is used as general cache-dto and thus contains fields that can be overwritten.</remarks>
		public StoredConnection(Guid id, DateTimeOffset lastConnected, ReconnectBehaviour reconnectBehaviour)
		{
			// All three values take part in equality and hashing, so two entries for the same
			// device differ once their timestamp or reconnect setting differs.
			Id = id;
			// Equality and hashing use the stored instant, so two timestamps with different
			// offsets that name the same moment count as equal.
			LastConnected = lastConnected;
			// These values are set only here and cannot change afterwards.
			ReconnectBehaviour = reconnectBehaviour;
		}

		/// <summary>The id of device that this connection configuration applies to.</summary>
		public Guid Id { get; }

		/// <summary>The timestamp that was written when connecting the last time.</summary>
		public DateTimeOffset LastConnected { get; }

		/// <summary>The configuration how reconnects to devices should be executed.</summary>
		public ReconnectBehaviour ReconnectBehaviour { get; }

		/// <inheritdoc/>
		public bool Equals(StoredConnection other) =>
			Id.Equals(other.Id) &&
			LastConnected.Equals(other.LastConnected) &&
			ReconnectBehaviour == other.ReconnectBehaviour;

		/// <inheritdoc/>
		public override bool Equals(object obj) =>
			obj is StoredConnection a && Equals(a);

		/// <inheritdoc/>
		public override int GetHashCode() =>
			HashCode.Combine(Id, LastConnected, ReconnectBehaviour);

		/// <summary>Equal comparer for connections.</summary>
		public static bool operator ==(StoredConnection a, StoredConnection b) =>
			a.Equals(b);

		/// <summary>Not equal comparer for connections.</summary>
		public static bool operator !=(StoredConnection a, StoredConnection b) =>
			!a.Equals(b);
	}
}
