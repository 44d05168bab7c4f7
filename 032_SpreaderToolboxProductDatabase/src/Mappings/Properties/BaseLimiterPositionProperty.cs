/*
 * Maps the limiter height in the boundary section named by the subclass's BoundaryType to a
 * product property. Read reports the stored height, or 0 when the boundary or limiter is missing,
 * together with Ranges.LimiterHight. Write creates both if needed and stores the decoded int.
 */
using Selviria.IoM.ProductDatabase.ObjectModel;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;
using System;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal abstract class BaseLimiterPositionProperty : IMappedProperty {
	public abstract ProductPropertyKey ProductPropertyKey { get; }

	protected abstract string BoundaryType { get; }

	public void Read(MappingInput input, PropertiesBuilder builder) {
		var limiter = input.ForBoundary(BoundaryType)?.limiter;
		builder.Add(
			ProductPropertyKey,
			Mappings.ValueOrFallbackExtensions.ValueOrFallback(limiter?.limiterHeight, 0),
			Ranges.LimiterHight
		);
	}

	public void Write(IProductProperty productProperty, MappingInput input) {
		var limiter = input.EnsureBoundary(BoundaryType).EnsureLimiter();
		limiter.limiterHeight = BitConverter.ToInt32(productProperty.Value.Span);
	}
}
