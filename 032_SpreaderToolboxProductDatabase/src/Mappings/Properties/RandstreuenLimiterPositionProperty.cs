/*
 * Supplies the randstreuen limiter-position key and the boundary name "randstreuen" to the shared
 * BaseLimiterPositionProperty logic.
 */
namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class RandstreuenLimiterPositionProperty : BaseLimiterPositionProperty
{
    public override CommonTypes.ProductPropertyKey ProductPropertyKey =>
        CommonTypes.ProductPropertyKeys.RANDSTREUEN_LIMITER_POSITION;

    protected override string BoundaryType => "randstreuen";
}
