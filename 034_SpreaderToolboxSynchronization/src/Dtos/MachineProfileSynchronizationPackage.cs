/*
 * Ties a machine profile identifier to its spread-setting sync package; it is sealed and has no
 * JSON attributes.
 */
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Dtos
{
	public sealed class MachineProfileSynchronizationPackage
	{
		public Identifiable Identifier { get; }

		public SpreadSettingSyncPackageDto SpreadSettings { get; }

		public MachineProfileSynchronizationPackage(Identifiable identifier,
			SpreadSettingSyncPackageDto spreadSettings)
		{
			Identifier = identifier;
			SpreadSettings = spreadSettings;
		}
	}
}
