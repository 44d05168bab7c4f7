/*
 * Maps the normal spreading flightParameter to the throwing-width property, which is stored as an
 * integer count of tenths.
 */
using System;
using Selviria.IoM.ProductDatabase.ObjectModel;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class SpreadingThrowingwidthProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.SPREADING_THROWINGWIDTH;

    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        var normalSpreading = input.SpreadSetting.normalSpreading;
        // Scaling by 10 and casting to int truncates, so 12.37 becomes 123. A missing value gives
        // 130.
        builder.Add(ProductPropertyKey, (int?)(normalSpreading?.flightParameter * 10) ?? 130, Ranges.FlightParameter);
    }

    public void Write(IProductProperty productProperty, MappingInput input)
    {
        input.SpreadSetting.EnsureNormalSpreading();
        // Dividing by 10d restores one decimal place, so 123 becomes 12.3. Any digits beyond
        // tenths that Read saw are lost.
        input.SpreadSetting.normalSpreading!.flightParameter = BitConverter.ToInt32(productProperty.Value.Span) / 10d;
    }
}
