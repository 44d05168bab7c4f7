/*
 * Points BaseLimiterPositionProperty at the "grenzstreuen" boundary under the grenzstreuen
 * limiter-position key, adding no behaviour of its own.
 */
using SpreaderToolbox.ProductDatabase.CommonTypes;



namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class GrenzstreuenLimiterPositionProperty : BaseLimiterPositionProperty
{
    public override ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.GRENZSTREUEN_LIMITER_POSITION;


    protected override string BoundaryType => "grenzstreuen";
}
