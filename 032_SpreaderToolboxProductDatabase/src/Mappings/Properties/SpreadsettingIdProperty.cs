/*
 * Copies spreadSettingId between the spread setting and the spreadsetting-id property as a 32-bit
 * integer.
 */
using System;
using Selviria.IoM.ProductDatabase.ObjectModel;
using SpreaderToolbox.ProductDatabase.CommonTypes;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class SpreadsettingIdProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.SPREADSETTING_ID;

    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        // A missing id is sent as 0, and writing it back stores 0 rather than null.
        builder.Add(ProductPropertyKey, input.SpreadSetting.spreadSettingId ?? 0, null);
    }

    public void Write(IProductProperty productProperty, MappingInput input)
    {
        input.SpreadSetting.spreadSettingId = BitConverter.ToInt32(productProperty.Value.Span);
    }
}
