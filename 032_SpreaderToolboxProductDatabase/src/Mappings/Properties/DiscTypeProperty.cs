/*
 * Translates the disc type name in the spread setting to a numeric code and back, using two fixed
 * lookup tables.
 */
using System;

using SpreaderToolbox.ProductDatabase.CommonTypes;



using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class DiscTypeProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.DISC_TYPE;


    public void Read(MappingInput input, PropertiesBuilder builder)
        => builder.Add(ProductPropertyKey, ValueForDiscType(input.SpreadSetting.disc.type));


    public void Write(IProductProperty productProperty, MappingInput input)
    {
        // The disc object is created on demand so the decoded type can be assigned even when none
        // existed.
        input.SpreadSetting.disc ??= new();
        input.SpreadSetting.disc.type = DiscTypeForValue(BitConverter.ToUInt32(productProperty.Value.Span));
    }


    /// <summary>
    /// Unknown or null names map to 255. Both "Auto TS202" and "AutoTS 20" map to 7, and
    /// DiscTypeForValue returns "AutoTS 20" for 7, so reading and then writing turns the first
    /// spelling into the second.
    /// </summary>
    private static uint ValueForDiscType(string? discType) => discType switch
    {
        "AutoTS 1" => 0,
        "AutoTS 2" => 1,
        "AutoTS 3" => 2,
        "Auto TS202" or "AutoTS 20" => 7,
        "AutoTS 30" => 8,
        "V-Set 1" => 3,
        "V-Set 2" => 4,
        "V-Set 3" => 5,
        "AutoTS 10" => 6,
        _ => 255
    };

    /// <summary>
    /// Codes above 8, including 255, become an empty string rather than null.
    /// </summary>
    private static string DiscTypeForValue(uint value) => value switch
    {
        0 => "AutoTS 1",
        1 => "AutoTS 2",
        2 => "AutoTS 3",
        3 => "V-Set 1",
        4 => "V-Set 2",
        5 => "V-Set 3",
        6 => "AutoTS 10",
        7 => "AutoTS 20",
        8 => "AutoTS 30",
        _ => string.Empty,
    };
}
