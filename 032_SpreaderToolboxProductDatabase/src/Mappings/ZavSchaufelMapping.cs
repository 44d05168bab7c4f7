/*
 * Applies to ZAV machines whose normal-spreading block holds both vnShort and vnLong, and
 * registers only the vane position property. A missing block fails the pattern.
 */
using SpreaderToolbox.ProductDatabase.Mappings.Properties;

namespace SpreaderToolbox.ProductDatabase.Mappings;

internal sealed class ZavSchaufelMapping : Mapping {
	public ZavSchaufelMapping(PropertiesRegistry registry) : base(registry) {
	}

	public override bool CanMap(MappingInput input) {
		return input.IsMachine("ZAV") && input.SpreadSetting.normalSpreading is { vnShort: not null, vnLong: not null };
	}

	public override void Register(MappingInput input) {
		Registry
			.Add<VanePositionProperty>();
	}
}
