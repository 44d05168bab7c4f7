/*
 * Base for disc-speed properties whose value lives in one boundary section of the spread setting,
 * inside the sub-block chosen by the machine configuration. The constructor fixes the boundary
 * name, the configuration and the fallback. Read looks up the speed and falls back when it is
 * absent. Write decodes four bytes and stores them, creating the boundary and sub-block as needed.
 */
using Selviria.IoM.ProductDatabase.ObjectModel;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;
using System;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal abstract class BaseDiscspeedProperty : IMappedProperty {
	private readonly MachineSpecificBoundary machineSpecificBoundary;

	public abstract ProductPropertyKey ProductPropertyKey { get; }

	protected BaseDiscspeedProperty(MachineSpecificBoundary machineSpecificBoundary) {
		this.machineSpecificBoundary = machineSpecificBoundary;
	}

	private int? GetValue(MappingInput input) {
		var boundary = input.ForBoundary(machineSpecificBoundary.Boundary);
		// ZATS selects tsSystem, ZAV_HYDRO selects hydro and ZAV_LIMITER selects limiter. Any
		// other configuration, or a missing boundary or block, yields null.
		return machineSpecificBoundary.boundaryMachineConfiguration switch {
			BoundaryMachineConfigurations.ZATS => boundary?.tsSystem?.discSpeed,
			BoundaryMachineConfigurations.ZAV_HYDRO => boundary?.hydro?.discSpeed,
			BoundaryMachineConfigurations.ZAV_LIMITER => boundary?.limiter?.discSpeed,
			_ => null
		};
	}

	private void SetValue(MappingInput input, int value) {
		var boundary = input.EnsureBoundary(machineSpecificBoundary.Boundary);
		// An unmatched configuration stores nothing, although EnsureBoundary has already run
		// above.
		switch (machineSpecificBoundary.boundaryMachineConfiguration) {
			case BoundaryMachineConfigurations.ZATS:
				boundary.EnsureTsSystem();
				boundary.tsSystem!.discSpeed = value;
				break;
			case BoundaryMachineConfigurations.ZAV_HYDRO:
				boundary.EnsureHydro();
				boundary.hydro!.discSpeed = value;
				break;
			case BoundaryMachineConfigurations.ZAV_LIMITER:
				boundary.EnsureLimiter();
				boundary.limiter!.discSpeed = value;
				break;
		}
	}

	public void Read(MappingInput input, PropertiesBuilder builder) {
		// For example, with ZavHydroMapping's randstreuen boundary and no stored speed, GetValue
		// returns null and 600 is reported.
		builder.Add(
			ProductPropertyKey,
			Mappings.ValueOrFallbackExtensions.ValueOrFallback(GetValue(input),
				machineSpecificBoundary.FallbackValue),
			Ranges.DiscSpeedBoundary
		);
	}

	public void Write(IProductProperty productProperty, MappingInput input)
		=> SetValue(input, BitConverter.ToInt32(productProperty.Value.Span));
}
