/*
 * Maps the spread setting's working width to a single-precision float property and back.
 */
using System;
using Selviria.IoM.ProductDatabase.ObjectModel;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class WorkingWidthProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.WORKING_WIDTH;

    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        // A missing working width is sent as 0, and the value is narrowed to float before it is
        // passed with Ranges.WorkingWidth.
        builder.Add(ProductPropertyKey,
            (float)(input.SpreadSetting.workingWidth ?? 0),
            Ranges.WorkingWidth);
    }

    public void Write(IProductProperty productProperty, MappingInput input)
    {
        input.SpreadSetting.workingWidth = BitConverter.ToSingle(productProperty.Value.Span);
    }
}
