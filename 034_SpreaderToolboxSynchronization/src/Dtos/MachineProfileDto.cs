/*
 * Bundles a machine profile with its country strings and spread-setting references under fixed
 * JSON names. All three values are read-only and stored exactly as passed to the constructor.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SpreaderToolbox.Synchronization.Dtos
{
	public class MachineProfileDto
	{
		[JsonProperty("machineProfile")]
		public MachineProfile MachineProfile { get; }

		[JsonProperty("countries")]
		public IReadOnlyList<string> Countries { get; }

		[JsonProperty("spreadSettings")]
		public IReadOnlyList<DbRefLite> SpreadSettings { get; }

		public MachineProfileDto(MachineProfile machineProfile, IReadOnlyList<string> countries, IReadOnlyList<DbRefLite> spreadSettings)
		{
			MachineProfile = machineProfile;
			Countries = countries;
			SpreadSettings = spreadSettings;
		}
	}
}
