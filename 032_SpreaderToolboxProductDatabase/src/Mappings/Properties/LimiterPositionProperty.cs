/*
 * Maps the first letter of the grenzstreuen limiter position to a zero-based integer and back, so
 * 'A' is 0 and 'Z' is 25.
 */
using System;
using System.Globalization;
using System.Linq;

using SpreaderToolbox.ProductDatabase.CommonTypes;



using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class LimiterPositionProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.LIMITER_POSITION;


    public void Read(MappingInput input, PropertiesBuilder builder)
        => builder.Add(ProductPropertyKey, MapLimiterPosition(input.ForBoundary("grenzstreuen")?.limiter?.limiterPosition?.FirstOrDefault()));


    public void Write(IProductProperty productProperty, MappingInput input)
    {
        var limiter = input.EnsureBoundary("grenzstreuen").EnsureLimiter();
        var value = BitConverter.ToInt32(productProperty.Value.Span);
        limiter.limiterPosition = MapLimiterPosition(value);
    }


    /// <summary>
    /// The letter is compared case-insensitively, so 'c' and 'C' both give 2. Null, an empty string
    /// (which yields '\0') or any non-letter gives 0, the same result as 'A'.
    /// </summary>
    internal static int MapLimiterPosition(char? value)
    {
        if (value == null)
            return 0;
        var c = char.ToUpper(value.Value, CultureInfo.InvariantCulture);
        if (c is < 'A' or > 'Z')
            return 0;
        return c - 'A';
    }


    /// <summary>
    /// Only 0 to 25 produce a letter, so 2 gives "C". Values such as -1 or 26 give an empty string,
    /// which Write then stores as the limiter position.
    /// </summary>
    internal static string MapLimiterPosition(int value) => value switch
    {
        < 0 or > 25 => string.Empty,
        _ => ((char)('A' + value)).ToString()
    };
}
