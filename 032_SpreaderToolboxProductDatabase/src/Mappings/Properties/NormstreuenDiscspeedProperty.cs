/*
 * Maps the normal spreading disc speed directly to the normstreuen key, reporting 600 when the
 * speed or the normal spreading block is missing, and validates it against Ranges.DiscSpeed.
 */
using System;

using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;



namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class NormstreuenDiscspeedProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.NORMSTREUEN_DISCSPEED;


    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        var normalSpreading = input.SpreadSetting.normalSpreading;
        builder.Add(ProductPropertyKey, (normalSpreading?.discSpeed).ValueOrFallback(600), Ranges.DiscSpeed);
    }


    public void Write(Selviria.IoM.ProductDatabase.ObjectModel.IProductProperty productProperty, MappingInput input)
    {
        // Runs before the assignment below, which dereferences normalSpreading; the decoded value
        // is a four-byte Int32.
        input.SpreadSetting.EnsureNormalSpreading();
        input.SpreadSetting.normalSpreading.discSpeed = BitConverter.ToInt32(productProperty.Value.Span);
    }
}
