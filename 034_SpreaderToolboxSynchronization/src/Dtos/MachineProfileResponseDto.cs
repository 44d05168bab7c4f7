/*
 * Pairs a database file name with a spread-setting sync package under the JSON names "dbFileName"
 * and "spreadSettingSyncPackage", both read-only after construction.
 */
using Newtonsoft.Json;

namespace SpreaderToolbox.Synchronization.Dtos
{
	public class MachineProfileResponseDto
	{
		[JsonProperty("dbFileName")]
		public string DbFileName { get; }

		[JsonProperty("spreadSettingSyncPackage")]
		public SpreadSettingSyncPackageDto SpreadSettingSyncPackage { get; }

		public MachineProfileResponseDto(string dbFileName, SpreadSettingSyncPackageDto spreadSettingSyncPackage)
		{
			DbFileName = dbFileName;
			SpreadSettingSyncPackage = spreadSettingSyncPackage;
		}
	}
}
