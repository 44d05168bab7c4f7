using System;

namespace SpreaderToolbox.Synchronization.Data.Migrations
{
	/// <summary>
	/// Defines the result of a migration
	/// </summary>
	public readonly struct MigrationResult : IEquatable<MigrationResult>
	{
		/// <summary>
		/// Pairs the version reached with what to do with the database afterwards.
		/// </summary>
		public MigrationResult(DatabaseTreatment subsequentTreatment, int versionReached)
		{
			SubsequentTreatment = subsequentTreatment;
			VersionReached      = versionReached;
		}

		/// <summary>
		/// What to do with the database after the migration
		/// </summary>
		public DatabaseTreatment SubsequentTreatment { get; }

		/// <summary>
		/// The version of the database once it has been migrated
		/// </summary>
		public int VersionReached { get; }

		/// <summary>
		/// Only REOPEN and SKIP add advice to the text; any other treatment prints just the
		/// version.
		/// </summary>
		public override string ToString() => SubsequentTreatment switch
		{
			DatabaseTreatment.REOPEN => $"Migrated to version {VersionReached}. Should reopen",
			DatabaseTreatment.SKIP   => $"Migrated to version {VersionReached}. Should skip further handling",
			_                        => $"Migrated to version {VersionReached}"
		};

		#region Default equality comparison

		/// <summary>
		/// Both fields must match, so reaching the same version with a different treatment counts
		/// as a different result.
		/// </summary>
		public bool Equals(MigrationResult other)
		{
			return SubsequentTreatment == other.SubsequentTreatment && VersionReached == other.VersionReached;
		}

		public override bool Equals(object obj)
		{
			return obj is MigrationResult set && Equals(set);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(SubsequentTreatment, VersionReached);
		}

		public static bool operator ==(MigrationResult left, MigrationResult right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(MigrationResult left, MigrationResult right)
		{
			return !left.Equals(right);
		}

		#endregion Default equality comparison
	}
}
