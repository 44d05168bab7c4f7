/*
 * Maps the normal spreading drop point to the spreading drop-point property as a 32-bit integer in
 * both directions.
 */
using System;
using Selviria.IoM.ProductDatabase.ObjectModel;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class SpreadingDroppointProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.SPREADING_DROPPOINT;

    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        var normalSpreading = input.SpreadSetting.normalSpreading;
        // Without normalSpreading or a dropPoint, 20 is reported and passed to the builder with
        // Ranges.DropPoint.
        var dropPoint = normalSpreading?.dropPoint ?? 20;
        builder.Add(ProductPropertyKey, dropPoint, Ranges.DropPoint);
    }

    public void Write(IProductProperty productProperty, MappingInput input)
    {
        // The next line dereferences normalSpreading with !, so this call has to come first.
        input.SpreadSetting.EnsureNormalSpreading();
        input.SpreadSetting.normalSpreading!.dropPoint = BitConverter.ToInt32(productProperty.Value.Span);
    }
}
