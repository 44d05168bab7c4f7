using System;
using Selviria.IoM.ProductDatabase.ObjectModel;
using SpreaderToolbox.ProductDatabase.CommonTypes;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class TelescopeBladeTypeProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.TELESCOPE_BLADE_TYPE;


    /// <summary>
    /// Reads the per-boundary telescope blade type out of the
    /// <c>grenzstreuen</c> boundary of the spread setting.
    /// </summary>
    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        // Only the "grenzstreuen" boundary is read, and it may be missing.
        var grenzstreuenBoundary = input.ForBoundary("grenzstreuen");
        var tsSystem = grenzstreuenBoundary?.tsSystem;
        // A missing boundary or blade type becomes "", which is encoded as 0, the same code as
        // "A".
        var tsBladeType = tsSystem?.tsBladeType ?? "";
        builder.Add(ProductPropertyKey, MapTelescopeBladeType(tsBladeType), null);
    }

    /// <summary>
    /// Writes the telescope blade type into the <c>grenzstreuen</c>
    /// boundary of the spread setting, lazily creating its
    /// <see cref="Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies.TsSystem"/>.
    /// </summary>
    public void Write(IProductProperty productProperty, MappingInput input)
    {
        var grenzstreuenBoundary = input.EnsureBoundary("grenzstreuen");
        grenzstreuenBoundary.EnsureTsSystem();
        var bladeType = BitConverter.ToInt32(productProperty.Value.Span);
        // Codes outside 0 to 4 are written back as "".
        grenzstreuenBoundary.tsSystem!.tsBladeType = MapTelescopeTsBladeType(bladeType);
    }

    /// <summary>
    /// Determines whether the supplied <paramref name="tsBladeType"/>
    /// implies a telescope (blade types <c>A</c>, <c>A+</c>, <c>B</c>, <c>C</c> and <c>D</c>).
    /// </summary>
    public static bool HasTelescope(string tsBladeType) =>
        tsBladeType switch
        {
            "A" => true,
            "A+" => true,
            "B" => true,
            "C" => true,
            "D" => true,
            "X" => false,
            _ => false
        };

    /// <summary>
    /// "X" and unknown types share code 0 with "A", so a round trip turns them into "A".
    /// </summary>
    private static int MapTelescopeBladeType(string tsBladeType) =>
        tsBladeType switch
        {
            "A" => 0,
            "A+" => 1,
            "B" => 2,
            "C" => 3,
            "D" => 4,
            "X" => 0,
            _ => 0
        };

    private static string MapTelescopeTsBladeType(int bladeType) =>
        bladeType switch
        {
            0 => "A",
            1 => "A+",
            2 => "B",
            3 => "C",
            4 => "D",
            _ => ""
        };
}
