/*
 * Applies to ZATS and ZGTS machines. It registers drop point, throwing width, throwing angle and
 * inner disc-speed properties. It then registers disc-speed and quantity-reduction properties tied
 * to each boundary's tsSystem block, and finally the three telescope position properties, whose
 * presence flag depends on the grenzstreuen blade type.
 */
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Mappings.Properties;

namespace SpreaderToolbox.ProductDatabase.Mappings;

internal sealed class ZxtsMapping : Mapping {
	public ZxtsMapping(PropertiesRegistry registry) : base(registry) {
	}

	public override bool CanMap(MappingInput input) {
		return input.IsMachine("ZATS") || input.IsMachine("ZGTS");
	}

	public override void Register(MappingInput input) {
		Registry
			.Add<SpreadingDroppointProperty>()
			.Add<SpreadingThrowingwidthProperty>()
			.Add<ArgusThrowingangleSetpointProperty>()
			.Add<RandstreuenInnerDiscspeedProperty>()
			.Add<GrenzstreuenInnerDiscspeedProperty>()
			.Add<GrabenstreuenInnerDiscspeedProperty>();

		// The template carries the ZATS configuration, so these disc speeds map to each boundary's
		// tsSystem block. Speeds fall back to 600, 500 and 500, and reductions to 15 and 25.
		MachineSpecificBoundary boundaryZAVHydro = new(BoundaryMachineConfigurations.ZATS, string.Empty, 0);
		MachineSpecificBoundary boundaryHydroRand = boundaryZAVHydro with {
			Boundary = "randstreuen"
		};
		MachineSpecificBoundary boundaryHydroGrenz = boundaryZAVHydro with {
			Boundary = "grenzstreuen"
		};
		MachineSpecificBoundary boundaryHydroGraben = boundaryZAVHydro with {
			Boundary = "grenzgrabenstreuen"
		};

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
				FallbackValue = 15
			})
			.Add<GrabenstreuenQuantityReductionProperty>(boundaryHydroGraben with {
				FallbackValue = 25
			});

		AddTelescope(input);
	}

	private void AddTelescope(MappingInput input) {
		// The flag stays true when the grenzstreuen boundary, its tsSystem block or its blade type
		// is missing.
		bool hasTelescope = true;
		string? tsBladeType = input.ForBoundary("grenzstreuen")?.tsSystem?.tsBladeType;
		// Only when a blade type is stored does the blade-type property get registered, and
		// HasTelescope then sets the flag handed to all three telescope position properties.
		if (tsBladeType != null) {
			Registry.Add<TelescopeBladeTypeProperty>();
			hasTelescope = TelescopeBladeTypeProperty.HasTelescope(tsBladeType);
		}
		Registry
			.Add<RandstreuenTelescopePositionProperty>(hasTelescope)
			.Add<GrenzstreuenTelescopePositionProperty>(hasTelescope)
			.Add<GrabenstreuenTelescopePositionProperty>(hasTelescope);
	}
}
