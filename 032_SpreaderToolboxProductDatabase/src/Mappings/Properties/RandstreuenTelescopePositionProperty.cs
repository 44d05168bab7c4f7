/*
 * Specializes the shared telescope-position mapping for the randstreuen key and boundary,
 * forwarding the hasTelescope flag to the base class.
 */
namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class RandstreuenTelescopePositionProperty(bool hasTelescope)
    : BaseTelescopePositionProperty(hasTelescope)
{
    public override CommonTypes.ProductPropertyKey ProductPropertyKey =>
        CommonTypes.ProductPropertyKeys.RANDSTREUEN_TELESCOPE_POSITION;

    protected override string BoundaryType => "randstreuen";
}
