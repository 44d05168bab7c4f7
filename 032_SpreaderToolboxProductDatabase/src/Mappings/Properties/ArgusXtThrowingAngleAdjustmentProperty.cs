/*
 * Maps the normal-spreading throwing angle adjustment to a product property that has no range.
 * Read reports the stored adjustment or 0. Write creates the normal-spreading block if needed and
 * stores the property's first four bytes as an int.
 */
using Selviria.IoM.ProductDatabase.ObjectModel;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using System;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class ArgusXtThrowingAngleAdjustmentProperty : IMappedProperty {
	public ProductPropertyKey ProductPropertyKey =>
		ProductPropertyKeys.ARGUSXT_THROWING_ANGLE_ADJUSTMENT;

	public void Read(MappingInput input, PropertiesBuilder builder) {
		var normalSpreading = input.SpreadSetting.normalSpreading;
		// A missing block or adjustment is already 0 here, before the fallback is applied.
		int? value = (int?)normalSpreading?.throwingAngleAdjustment ?? 0;
		builder.Add(ProductPropertyKey,
			Mappings.ValueOrFallbackExtensions.ValueOrFallback(value, 0), null);
	}

	public void Write(IProductProperty productProperty, MappingInput input) {
		input.SpreadSetting.EnsureNormalSpreading();
		input.SpreadSetting.normalSpreading!.throwingAngleAdjustment =
			BitConverter.ToInt32(productProperty.Value.Span);
	}
}
