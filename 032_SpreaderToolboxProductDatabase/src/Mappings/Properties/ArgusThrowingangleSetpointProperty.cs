/*
 * Maps the normal-spreading throwing angle to a product property. Read reports the stored angle,
 * or 200 when the normal-spreading block or its angle is missing, together with Ranges.Argus.
 * Write creates the block if needed and stores the decoded int.
 */
using Selviria.IoM.ProductDatabase.ObjectModel;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;
using System;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class ArgusThrowingangleSetpointProperty : IMappedProperty {
	public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.ARGUS_THROWINGANGLE_SETPOINT;

	public void Read(MappingInput input, PropertiesBuilder builder) {
		var normalSpreading = input.SpreadSetting.normalSpreading;
		builder.Add(
			ProductPropertyKey,
			Mappings.ValueOrFallbackExtensions.ValueOrFallback((int?)normalSpreading?.argusAngle, 200),
			Ranges.Argus
		);
	}

	public void Write(IProductProperty productProperty, MappingInput input) {
		// Runs before the assignment below, which dereferences normalSpreading with the
		// null-forgiving operator.
		input.SpreadSetting.EnsureNormalSpreading();
		// ToInt32 reads the first four bytes in platform byte order and throws if the value is
		// shorter.
		input.SpreadSetting.normalSpreading!.argusAngle = BitConverter.ToInt32(productProperty.Value.Span);
	}
}
