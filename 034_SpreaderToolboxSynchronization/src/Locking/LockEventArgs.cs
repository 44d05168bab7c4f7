using System;

namespace SpreaderToolbox.Synchronization.Locking
{
	/// <summary>
	/// Event arguments for locks being acquired or released.
	/// </summary>
	public sealed class LockEventArgs : EventArgs
	{
		/// <summary>
		/// Synchronization source instance.
		/// </summary>
		public SpreaderToolbox.Synchronization.Models.Identifiable Instance { get; }

		/// <summary>
		/// true -> Lock was acquired; false -> lock was released.
		/// </summary>
		public bool Acquired { get; }

		/// <summary>
		/// The same type is used for both acquiring and releasing a lock. Acquired tells the two
		/// apart.
		/// </summary>
		public LockEventArgs(SpreaderToolbox.Synchronization.Models.Identifiable instance, bool acquired)
		{
			Instance = instance;
			Acquired = acquired;
		}

		/// <summary>
		/// The text depends on the ToString of the instance, followed by the action taken.
		/// </summary>
		public override string ToString()
			=> Acquired
				? $"{Instance} acquired"
				: $"{Instance} released";
	}
}
