/*
 * Reports the normal spreading disc speed unchanged as the grenzstreuen inner disc speed, using
 * 500 when it is missing, and validates it against Ranges.DiscSpeed. Write does nothing, so this
 * key is only produced on read.
 */
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;



using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class GrenzstreuenInnerDiscspeedProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.GRENZSTREUEN_INNER_DISCSPEED;


    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        var normalSpreading = input.SpreadSetting.normalSpreading;
        builder.Add(ProductPropertyKey, (normalSpreading?.discSpeed).ValueOrFallback(500), Ranges.DiscSpeed);
    }


    public void Write(IProductProperty productProperty, MappingInput input)
    {
    }
}
