/*
 * Applies to ZAV machines whose spreader configuration has limiter set. Copies of a ZAV_LIMITER
 * template boundary, one per boundary name, drive disc-speed and quantity-reduction properties
 * that read and write the limiter block. Four limiter position properties are then registered
 * without a boundary argument.
 */
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Mappings.Properties;

namespace SpreaderToolbox.ProductDatabase.Mappings;

internal sealed class ZavLimiterMapping : Mapping {
	public ZavLimiterMapping(PropertiesRegistry registry) : base(registry) {
	}

	public override bool CanMap(MappingInput input) {
		// Comparing with true treats a missing spreader, configuration or limiter flag as false.
		return input.IsMachine("ZAV") && input.MachineProfile.spreader?.configuration?.limiter == true;
	}

	public override void Register(MappingInput input) {
		MachineSpecificBoundary boundaryZAVLimiter = new(BoundaryMachineConfigurations.ZAV_LIMITER, string.Empty, 0);
		MachineSpecificBoundary boundaryLimiterRand = boundaryZAVLimiter with {
			Boundary = "randstreuen"
		};
		MachineSpecificBoundary boundaryLimiterGrenz = boundaryZAVLimiter with {
			Boundary = "grenzstreuen"
		};
		MachineSpecificBoundary boundaryLimiterGraben = boundaryZAVLimiter with {
			Boundary = "grenzgrabenstreuen"
		};

		// Every disc speed falls back to 720, and reductions fall back to 40 and 60. The
		// randstreuen reduction has no FallbackValue override, so it keeps the template's.
		Registry
			.Add<RandstreuenDiscspeedProperty>(boundaryLimiterRand with {
				FallbackValue = 720
			})
			.Add<GrenzstreuenDiscspeedProperty>(boundaryLimiterGrenz with {
				FallbackValue = 720
			})
			.Add<GrabenstreuenDiscspeedProperty>(boundaryLimiterGraben with {
				FallbackValue = 720
			})
			.Add<RandstreuenQuantityReductionProperty>(boundaryLimiterRand)
			.Add<GrenzstreuenQuantityReductionProperty>(boundaryLimiterGrenz with {
				FallbackValue = 40
			})
			.Add<GrabenstreuenQuantityReductionProperty>(boundaryLimiterGraben with {
				FallbackValue = 60
			})
			.Add<LimiterPositionProperty>()
			.Add<RandstreuenLimiterPositionProperty>()
			.Add<GrenzstreuenLimiterPositionProperty>()
			.Add<GrabenstreuenLimiterPositionProperty>();
	}
}
