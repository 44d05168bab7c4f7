/*
 * Derives the grabenstreuen inner disc speed as 100 below the normal spreading disc speed, so 700
 * gives 600, and checks it against Ranges.DiscSpeed. Write is empty, so this value is only
 * produced on read.
 */
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;



using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class GrabenstreuenInnerDiscspeedProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.GRABENSTREUEN_INNER_DISCSPEED;


    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        var normalSpreading = input.SpreadSetting.normalSpreading;

        // A missing normal speed leaves the result null, so the fallback of 500 applies.
        builder.Add(ProductPropertyKey, ((int?)(normalSpreading?.discSpeed - 100)).ValueOrFallback(500), Ranges.DiscSpeed);
    }


    public void Write(IProductProperty productProperty, MappingInput input)
    {
    }
}
