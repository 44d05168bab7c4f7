/*
 * Applies to ZAV machines whose spreader configuration has hydro set, and registers disc-speed and
 * quantity-reduction properties for the randstreuen, grenzstreuen and grenzgrabenstreuen
 * boundaries. A template boundary with the ZAV_HYDRO configuration is copied with a with
 * expression to set each boundary name, and copied again to set per-property fallbacks.
 */
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Mappings.Properties;

namespace SpreaderToolbox.ProductDatabase.Mappings;

internal sealed class ZavHydroMapping : Mapping {
	public ZavHydroMapping(PropertiesRegistry registry) : base(registry) {
	}

	public override bool CanMap(MappingInput input) {
		// Comparing with true treats a missing spreader, configuration or hydro flag as false.
		return input.IsMachine("ZAV") && input.MachineProfile.spreader?.configuration?.hydro == true;
	}

	public override void Register(MappingInput input) {
		MachineSpecificBoundary boundaryZAVHydro = new(BoundaryMachineConfigurations.ZAV_HYDRO, string.Empty, 0);
		MachineSpecificBoundary boundaryHydroRand = boundaryZAVHydro with {
			Boundary = "randstreuen"
		};
		MachineSpecificBoundary boundaryHydroGrenz = boundaryZAVHydro with {
			Boundary = "grenzstreuen"
		};
		MachineSpecificBoundary boundaryHydroGraben = boundaryZAVHydro with {
			Boundary = "grenzgrabenstreuen"
		};

		// Disc speeds fall back to 600, 500 and 500, and reductions to 40 and 60. The randstreuen
		// reduction has no FallbackValue override, so it keeps the template's.
		Registry
			.Add<RandstreuenDiscspeedProperty>(boundaryHydroRand with {
				FallbackValue = 600
			})
			.Add<GrenzstreuenDiscspeedProperty>(boundaryHydroGrenz with {
				FallbackValue = 500
			})
			.Add<GrabenstreuenDiscspeedProperty>(boundaryHydroGraben with {
				FallbackValue = 500
			})
			.Add<RandstreuenQuantityReductionProperty>(boundaryHydroRand)
			.Add<GrenzstreuenQuantityReductionProperty>(boundaryHydroGrenz with {
				FallbackValue = 40
			})
			.Add<GrabenstreuenQuantityReductionProperty>(boundaryHydroGraben with {
				FallbackValue = 60
			});
	}
}
