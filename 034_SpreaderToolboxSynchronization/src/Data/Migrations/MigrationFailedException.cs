using System;

namespace SpreaderToolbox.Synchronization.Data.Migrations
{
	/// <summary>
	/// A database migration failed.
	/// </summary>
	public sealed class MigrationFailedException : Exception
	{
		/// <inheritdoc />
		public MigrationFailedException()
		{ }

		/// <inheritdoc />
		public MigrationFailedException(string message) : base(message)
		{ }

		/// <inheritdoc />
		public MigrationFailedException(string message, Exception innerException) : base(message, innerException)
		{ }
	}
}
