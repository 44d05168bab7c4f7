using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Dtos
{
	/// <summary>
	/// Explicit synchronization package for application filter elements.
	/// </summary>
	public sealed class AppFilterElementSynchronizationPackage
	{
		/// <summary>
		/// Identifier of the machine profile containing the application filter element.
		/// </summary>
		public Identifiable MachineProfileIdentifier { get; }

		/// <summary>
		/// Identifier of the application filter element to update.
		/// </summary>
		public Identifiable AppFilterElementIdentifier { get; }

		/// <summary>
		/// Both identifiers are needed, because an application filter element is addressed within
		/// its machine profile.
		/// </summary>
		public AppFilterElementSynchronizationPackage(Identifiable machineProfileIdentifier, Identifiable appFilterElementIdentifier)
		{
			// These values are stored as given and are not checked for null.
			MachineProfileIdentifier = machineProfileIdentifier;
			AppFilterElementIdentifier = appFilterElementIdentifier;
		}
	}
}
