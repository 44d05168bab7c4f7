/*
 * Reports the disc speed from the normal spreading settings under the randstreuen inner-disc-speed
 * key.
 */
using Selviria.IoM.ProductDatabase.ObjectModel;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class RandstreuenInnerDiscspeedProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.RANDSTREUEN_INNER_DISCSPEED;

    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        var normalSpreading = input.SpreadSetting.normalSpreading;
        // A missing normalSpreading or discSpeed falls back to 600, which goes to the builder with
        // Ranges.DiscSpeed like any stored value.
        var discSpeed = normalSpreading?.discSpeed ?? 600;
        builder.Add(ProductPropertyKey, discSpeed, Ranges.DiscSpeed);
    }

    public void Write(IProductProperty productProperty, MappingInput input)
    {
    }
}
